using System.Security.AccessControl;
using Microsoft.Win32;

namespace WinOfflineReader.Utils
{
	internal class RegistryUtilities
	{
		
		/// <summary>
		/// RegistryKey has no rename, so the tree is copied to the new name before the old one is
		/// deleted. If the copy throws, the old key stays.
		/// </summary>
		public bool RenameSubKey(RegistryKey parentKey, string subKeyName, string newSubKeyName)
		{
			CopyKey(parentKey, subKeyName, newSubKeyName);
			parentKey.DeleteSubKeyTree(subKeyName);
			return true;
		}

		/// <summary>
		/// Creates or opens newKeyName, then copies every value and subkey of keyNameToCopy into
		/// it.
		/// </summary>
		public bool CopyKey(RegistryKey parentKey, string keyNameToCopy, string newKeyName)
		{
			RegistryKey registryKey = parentKey.CreateSubKey(newKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
			RegistryKey key = parentKey.OpenSubKey(keyNameToCopy, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
			RecurseCopyKey(key, registryKey);
			return true;
		}
		
		private void RecurseCopyKey(RegistryKey sourceKey, RegistryKey destinationKey)
		{
			string[] valueNames = sourceKey.GetValueNames();
			foreach (string text in valueNames)
			{
				object value = sourceKey.GetValue(text);
				RegistryValueKind valueKind = sourceKey.GetValueKind(text);
				// Passing the source kind keeps each value's registry type, such as binary or
				// expandable string.
				destinationKey.SetValue(text, value, valueKind);
			}
			string[] subKeyNames = sourceKey.GetSubKeyNames();
			foreach (string text2 in subKeyNames)
			{
				RegistryKey key = sourceKey.OpenSubKey(text2, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
				RegistryKey destinationKey2 = destinationKey.CreateSubKey(text2, RegistryKeyPermissionCheck.ReadWriteSubTree);
				RecurseCopyKey(key, destinationKey2);
			}
		}
	}
}
