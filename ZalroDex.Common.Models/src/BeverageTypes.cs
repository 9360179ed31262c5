using System.Collections.Generic;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// A beverage type and what its producers are called, e.g. "Beer" and "Brewery".
    /// </summary>
    public class BeverageTypeName
    {
        public string TypeName { get; set; }
        public string ProducerName { get; set; }
    }

    /// <summary>
    /// A fixed list of the beverage types that have producer editors; each new instance holds the
    /// same entries.
    /// </summary>
    public class BeverageTypes : List<BeverageTypeName>
    {
        public BeverageTypes()
        {
            var list = new List<BeverageTypeName>
            {
                new BeverageTypeName { TypeName = "Beer", ProducerName = "Brewery" },
                new BeverageTypeName { TypeName = "Cider", ProducerName = "Cidery" },
                new BeverageTypeName { TypeName = "Kombucha", ProducerName = "Kombucha Maker" },
                new BeverageTypeName { TypeName = "Hard Seltzer", ProducerName = "Hard Seltzer Maker" },
                new BeverageTypeName { TypeName = "Mead", ProducerName = "Meadery" },
                new BeverageTypeName { TypeName = "Soft Drink", ProducerName = "Soft Drink Maker" },
                new BeverageTypeName { TypeName = "CBD Beverage", ProducerName = "CBD Beverage Maker" },
                new BeverageTypeName { TypeName = "Wine", ProducerName = "Winery" },
                new BeverageTypeName { TypeName = "Sake", ProducerName = "Kura" },
                new BeverageTypeName { TypeName = "Coffee", ProducerName = "Coffee Producer" },
                new BeverageTypeName { TypeName = "Custom", ProducerName = "Producer" }
            };
            this.AddRange(list);
        }
    }
}
