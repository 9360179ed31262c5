using System.Collections.Generic;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// A keg size in ounces; StoreType is the store type it is offered to (null: every store that
    /// has no store type).
    /// </summary>
    public class KegSize
    {
        public string KegSizeName { get; set; }
        public double Size { get; set; }
        public string StoreType { get; set; }
    }

    /// <summary>
    /// A fixed list of the common keg sizes; each new instance holds the same entries.
    /// </summary>
    public class KegSizes : List<KegSize>
    {
        public KegSizes()
        {
            var list = new List<KegSize>
            {
                new KegSize { KegSizeName = "1/2 Barrel", Size = 1984 },
                new KegSize { KegSizeName = "1/4 Barrel", Size = 992 },
                new KegSize { KegSizeName = "1/6 Barrel", Size = 661 },
                new KegSize { KegSizeName = "50 Liter", Size = 1691 },
                new KegSize { KegSizeName = "30 Liter", Size = 1014 },
                new KegSize { KegSizeName = "20 Liter", Size = 676 },
                new KegSize { KegSizeName = "Firkin", Size = 1382 },
                new KegSize { KegSizeName = "Cornelius (5 Gallon)", Size = 640 }
            };
            this.AddRange(list);
        }
    }

    /// <summary>
    /// A fixed list of keg types (Keg.KegType); a "CO2" keg gets no keg-type tap colour.
    /// </summary>
    public class KegTypes : List<string>
    {
        public KegTypes()
        {
            var list = new List<string> { "Standard", "Nitro", "Cask", "CO2" };
            this.AddRange(list);
        }
    }
}
