using System;
using System.Collections.Generic;
using ZalroDex.Services.Services.ATOMApi;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Services.Services
{
	/// <summary>
	/// Registered as the implementation of ICalagatorService for the current view mode.
	/// </summary>
	[ExportService(App.CurrentViewMode, typeof(ServiceInterfaces.ICalagatorService))]
	public class CalagatorService : ServiceInterfaces.ICalagatorService
	{
		/// <summary>
		/// When set (e.g. "http://127.0.0.1:5000/"), takes the place of the scheme, host and port of
		/// every address this service uses; null keeps them as written.
		/// </summary>
		public static string ServerAddress { get; set; }

		/// <summary>
		/// The query argument is not used. The search URL is fixed.
		/// </summary>
		public List<string> FindApplicableEvents(string query)
		{
			var results = new List<string>();
			try
			{
				var parser = new FeedParser();
				var items = parser.Parse(ServerAddresses.Apply(ServerAddress, "http://calagator.org/events/search.atom?query=Example+Pub"), FeedType.Atom);
				foreach (var item in items)
				{
					var content = item.Content;
					var start = content.IndexOf("\"dtstart\" title=\"", StringComparison.Ordinal);
					if (start >= 0)
					{
						// 17 is the length of the marker "dtstart" title=" including its quotes.
						// The value starts right after it and runs to the next quote.
						var end = content.IndexOf("\"", start + 17, StringComparison.Ordinal);
						var dateTimeString = content.Substring(start + 17, end - start - 17);
						var dateTime = DateTime.Parse(dateTimeString);
						// Only events that start today by local date are kept. The time of day is
						// ignored.
						if (dateTime.Date == DateTime.Today)
						{
							results.Add(item.Title);
						}
					}
				}
			}
			catch (System.Net.WebException)
			{
				//nothing
			}

			return results;
		}
	}
}
