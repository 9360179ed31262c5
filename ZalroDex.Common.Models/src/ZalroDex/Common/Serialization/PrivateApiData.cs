/*
 * Attribute for marking properties; HideOnMobile starts true unless set otherwise where applied.
 */
using System;

namespace ZalroDex.Common.Serialization
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrivateApiData : Attribute
    {
        public PrivateApiData()
        {
            HideOnMobile = true;
        }

        public bool HideOnMobile { get; set; }
    }
}
