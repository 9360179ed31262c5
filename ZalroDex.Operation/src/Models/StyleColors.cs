using System.Collections.Generic;

namespace ZalroDex.Operation.Models
{
    /// <summary>
    /// The SRM palette for the style pickers: SRM number → "#RRGGBB" (bind SelectedValuePath="Key"
    /// to SRM and the swatch to Value), the same colours that <see cref="SRMColors"/> gives.
    /// </summary>
    public class StyleColors : Dictionary<int, string>
    {
        public StyleColors()
        {
            for (var srm = 1; srm <= SRMColors.Colors.Length; srm++)
            {
                Add(srm, "#" + SRMColors.Colors[srm - 1].ToString("X6"));
            }
        }
    }
}
