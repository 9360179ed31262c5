using System.Collections.ObjectModel;

namespace ZalroDex.Operation.Models
{
    /// <summary>
    /// A node of a style tree: a style and the styles that name it as their parent.
    /// </summary>
    public class BeverageStyleTreeItem
    {
        public BeverageStyleTreeItem()
        {
            ChildStyles = new ObservableCollection<BeverageStyleTreeItem>();
        }

        public string BeverageStyleId { get; set; }
        public string BeverageStyleName { get; set; }
        public ObservableCollection<BeverageStyleTreeItem> ChildStyles { get; set; }
    }
}
