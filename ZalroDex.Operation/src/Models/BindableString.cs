namespace ZalroDex.Operation.Models
{
    /// <summary>
    /// Wraps a string so that a grid row has a property to bind to and edit.
    /// </summary>
    public class BindableString
    {
        /// <summary>
        /// A blank row, for grids where the user adds rows.
        /// </summary>
        public BindableString()
        {
        }

        public BindableString(string term)
        {
            Term = term;
        }

        public string Term { get; set; }
    }
}
