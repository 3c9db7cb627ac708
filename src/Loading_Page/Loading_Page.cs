using System.Windows;
using System.Windows.Controls;

namespace AsInsWiz_CSharp.Loading_Page
{
    /// <summary>
    /// Interaction logic for Loading_Page.xaml
    /// </summary>
    public partial class Loading_Page : Page
    {
        /// <summary>
        /// The caller's dictionary is merged in so bindings and resource lookups in the page
        /// resolve against it. It must be added after InitializeComponent, which loads the page's
        /// own resources.
        /// </summary>
        public Loading_Page(ResourceDictionary dict)
        {
            InitializeComponent();
            //Merge for data binding
            this.Resources.MergedDictionaries.Add(dict);
        }
    }
}
