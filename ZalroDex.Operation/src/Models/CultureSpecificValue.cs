namespace ZalroDex.Operation.Models
{
    /// <summary>
    /// One culture's name of a producer or style, as a row that the name editors can bind.
    /// </summary>
    public class CultureSpecificValue
    {
        public string Culture { get; set; }
        public string Value { get; set; }
    }
}
