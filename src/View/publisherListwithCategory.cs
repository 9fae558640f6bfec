namespace WinOfflineReader.View
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using WinOfflineReader.Model;

    /// <summary>
    /// Model class to group the publisher with category
    /// </summary>
    public class publisherListwithCategory
    {
        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        /// <value>The category.</value>
        public string category { get; set; }

        /// <summary>
        /// Gets or sets the category_order.
        /// </summary>
        /// <value>The category_order.</value>
        public int category_order { get; set; }

        /// <summary>
        /// Gets or sets the publisher list.
        /// </summary>
        /// <value>The publisher list.</value>
        public ObservableCollection<PublisherModel> publisherList {
            // The backing list starts empty, so the getter returns a usable collection until the
            // setter assigns another one, null included.
            get
            {
                return this.List;
            }

            set
            {
                // This replaces the whole collection and raises no change notification; to let
                // bound views see changes, edit the existing collection instead.
                this.List = value;
            }
        }

        /// <summary>
        /// The list
        /// </summary>
        private ObservableCollection<PublisherModel> List = new ObservableCollection<PublisherModel>();

        /// <summary>
        /// Initializes a new instance of the <see cref="publisherListwithCategory"/> class.
        /// </summary>
        public publisherListwithCategory()
        {
        }
    }
}
