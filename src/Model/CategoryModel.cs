/*
 * Holds one category's id, level, name and description, all as strings. The class is internal, so
 * only this assembly can use it.
 */
using System.Windows;
using System.Windows.Controls;
using WinOfflineReader.Model;
using WinOfflineReader.View;


namespace WinOfflineReader.Model
{
    internal class CategoryModel
    {
        public CategoryModel()  { 
        }

        public string categoryId { get; set; }

        public string categoryLevel { get; set; }

        public string categoryName { get; set; }

        public string categoryDescription { get; set; }
    }
}
