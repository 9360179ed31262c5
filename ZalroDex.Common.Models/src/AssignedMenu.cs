namespace ZalroDex.Common.Models
{
    /// <summary>
    /// A menu offered for selection, with the design it shows and, for page images, the page.
    /// </summary>
    public class AssignedMenu
    {
        public string MenuId { get; set; }
        public string MenuName { get; set; }
        public string ActiveMenuDesign { get; set; }
        public string DefaultMenuDesign { get; set; }
        public int? PageNumber { get; set; }
        public bool Selected { get; set; }
    }

    /// <summary>
    /// A beverage type offered for selection.
    /// </summary>
    public class AvailableBeverageType
    {
        public string BeverageType { get; set; }
        public bool Selected { get; set; }
    }
}
