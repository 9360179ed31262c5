/*
 * A string list that each new instance fills with three fixed entries.
 */
using System.Collections.Generic;


namespace ZalroDex.Common.Models
{
	public class Herbware : List<string>
	{
		public Herbware()
		{
			List<string> s = new List<string>() { "8th", "Half", "Oz" };
			this.AddRange(s);
		}
	}
}
