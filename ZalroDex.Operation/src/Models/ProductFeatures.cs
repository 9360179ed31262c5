/*
 * Names two product features, brewery and beer style.
 */
using System.ComponentModel.Composition;

namespace ZalroDex.Operation.Models
{
    public enum ProductFeatures
    {
        Brewery,
        BeerStyle
    }
}
