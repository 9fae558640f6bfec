/*
 * Copies a registry key, with all its values and subkeys, to a new name under the same parent by
 * depth-first recursion. A rename is done by copying the key and then deleting the original tree.
 */
using System.Security.AccessControl;
using Microsoft.Win32;

namespace WinOfflineReader.Utils
{
	internal class RegistryUtilities
	{
		
		public bool RenameSubKey(RegistryKey parentKey, string subKeyName, string newSubKeyName)
		{
			CopyKey(parentKey, subKeyName, newSubKeyName);
			// The delete runs only after the copy has finished, so if the copy throws, the
			// original key stays in place; the method returns true or throws.
			parentKey.DeleteSubKeyTree(subKeyName);
			return true;
		}

		public bool CopyKey(RegistryKey parentKey, string keyNameToCopy, string newKeyName)
		{
			RegistryKey newKey = parentKey.CreateSubKey(newKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
			RegistryKey keyToCopy = parentKey.OpenSubKey(keyNameToCopy, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
			RecurseCopyKey(keyToCopy, newKey);
			return true;
		}
		
		private void RecurseCopyKey(RegistryKey sourceKey, RegistryKey destinationKey)
		{
			string[] valueNames = sourceKey.GetValueNames();
			foreach (string valueName in valueNames)
			{
				object value = sourceKey.GetValue(valueName);
				RegistryValueKind valueKind = sourceKey.GetValueKind(valueName);
				// Passing the kind keeps each value's stored registry type instead of one inferred
				// from the object.
				destinationKey.SetValue(valueName, value, valueKind);
			}
			string[] subKeyNames = sourceKey.GetSubKeyNames();
			foreach (string subKeyName in subKeyNames)
			{
				RegistryKey sourceSubKey = sourceKey.OpenSubKey(subKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
				RegistryKey destinationSubKey = destinationKey.CreateSubKey(subKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
				RecurseCopyKey(sourceSubKey, destinationSubKey);
			}
		}
	}
}
