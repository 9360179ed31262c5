namespace ZalroDex.Operation.Models
{
    /// <summary>
    /// A value shown with a check box, such as a weekday or a report recipient.
    /// </summary>
    public class CheckboxSelection
    {
        public string Value { get; set; }
        public bool Selected { get; set; }
    }
}
