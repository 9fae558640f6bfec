/*
 * Translates between named annotation colour keys and hex colour strings in both directions, and
 * builds random digit strings used as annotation IDs.
 */
using System;
using System.Linq;

namespace WinOfflineReader.Utils
{
	public class AnnotationColorFormConversion
	{
		public string GetColorInformation(string colorName)
		{
			switch (colorName)
			{
			case "colorbx_light_red":
				return "#ff6d55";
			case "colorbx_light_green":
				return "#94ef82";
			case "colorbx_yellow":
				return "#ffff00";
			case "colorbx_light_purple":
				return "#dfbdf9";
			case "colorbx_light_blue":
				return "#7db3f8";
			case "colorbx_underline":
				return "underline";
			case "#ff0000":
				return "colorbx_light_red";
			case "#91ec88":
				return "colorbx_light_green";
			case "#ffff55":
				return "colorbx_yellow";
			case "#dfbdf9":
				return "colorbx_light_purple";
			case "#78b4f3":
				return "colorbx_light_blue";
			case "underline":
				return "colorbx_underline";
			// Any string not listed, including null, falls through to here and yields null.
			default:
				return null;
			}
		}

		public string GenerateUniqueAnnotationId()
		{
			// Yields 13 characters, each a digit from 0 to 8 because the upper bound of Next is
			// exclusive; nothing here checks for repeats.
			var random = new Random();
			return String.Join(String.Empty,
				Enumerable.Range(0, 13).Select(number => random.Next(0, 9).ToString())
			);
		}
	}
}
