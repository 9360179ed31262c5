/*
 * A string list that each new instance fills with the same nine keg coupler type names.
 */
using System.Collections.Generic;

namespace ZalroDex.Common.Models
{
    public class KegCouplers : List<string>
    {
        public KegCouplers()
        {
            var list = new List<string> { "US Sankey (D)", "European Sankey (S)", "German Slider (A)", "Grundy (G)", "Hoff Stevens (HS)", "UEC (U)", "M System (M)", "KeyKeg", "Cornelius" };
            this.AddRange(list);
        }
    }
}
