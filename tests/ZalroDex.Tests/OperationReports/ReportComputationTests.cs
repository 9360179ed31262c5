/*
 * Drives report view models directly, with a Mediator and test dashboards standing in for the
 * screens and the service, and checks what they compute. The region report selector sends its date
 * range as a "selectreportdates" message, which a registered sink captures. The level-accuracy
 * report proposes pour sizes from recorded pours. The regional sales-time report fetches item
 * sales once and averages them per weekday and hour, and the data export appends CSV rows to a
 * StringBuilder. The class shares the process-wide session state with the other "CatalogSession"
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using WPF.MVVMFramework.Services.CommonServices;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.ViewModels;
using ZalroDex.Operation.ViewModels.Reports;
using RegionalSalesTime = ZalroDex.Operation.ViewModels.RegionalReports.SalesTimeComparisonReportViewModel;

namespace ZalroDex.Tests.OperationReports
{
    /// <summary>
    /// The reports' own computations: the selector's date ranges, the level-accuracy pour-size
    /// search, the sales by weekday and hour, and the data export's rows.
    /// </summary>
    [Collection("CatalogSession")]
    public class ReportComputationTests
    {
        /// <summary>
        /// Registered with the mediator, so each date range the selector sends overwrites Dates and
        /// the latest one is left for the assertions.
        /// </summary>
        private class DatesSink
        {
            public Tuple<ReportTimePeriods, DateTime, DateTime> Dates;

            [MediatorMessageSink("selectreportdates", ParameterType = typeof(Tuple<ReportTimePeriods, DateTime, DateTime>))]
            public void Receive(Tuple<ReportTimePeriods, DateTime, DateTime> dates)
            {
                Dates = dates;
            }
        }

        [Fact]
        public void EachPeriodGivesItsBusinessDayRangeAndANightThatEndsTomorrow()
        {
            var today = DateTime.Today;
            // Steps back to this week's Monday: the shift maps Sunday (0) to 6 and Monday (1) to
            // 0, so a Wednesday (3) goes back two days.
            var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            var firstOfMonth = new DateTime(today.Year, today.Month, 1);
            var mediator = new Mediator();
            var sink = new DatesSink();
            mediator.Register(sink);
            // The business day starts at 16:00 and ends at 02:00, before its start, so each range
            // ends at 02:00 on the day after its last date. The custom dates carry 09:30 times to
            // show that only their dates are used.
            var selector = new RegionReportSelectorViewModel(mediator)
            {
                DayStartsTime = today.AddHours(16),
                DayEndsTime = today.AddHours(2),
                StartDate = new DateTime(2024, 3, 5, 9, 30, 0),
                EndDate = new DateTime(2024, 3, 7, 9, 30, 0)
            };
            // Each entry holds a period's first date and end date before the day times are added.
            // For example, Yesterday runs from yesterday 16:00 to today 02:00, and Custom turns 5
            // to 7 March into 5 March 16:00 to 8 March 02:00.
            var expected = new Dictionary<ReportTimePeriods, Tuple<DateTime, DateTime>>
            {
                { ReportTimePeriods.Yesterday, Tuple.Create(today.AddDays(-1), today) },
                { ReportTimePeriods.TheWeek, Tuple.Create(monday, today.AddDays(1)) },
                { ReportTimePeriods.TheMonth, Tuple.Create(firstOfMonth, today.AddDays(1)) },
                { ReportTimePeriods.TheYear, Tuple.Create(new DateTime(today.Year, 1, 1), today.AddDays(1)) },
                { ReportTimePeriods.LastWeek, Tuple.Create(monday.AddDays(-7), monday) },
                { ReportTimePeriods.LastMonth, Tuple.Create(firstOfMonth.AddMonths(-1), firstOfMonth) },
                { ReportTimePeriods.LastYear, Tuple.Create(new DateTime(today.Year - 1, 1, 1), new DateTime(today.Year, 1, 1)) },
                { ReportTimePeriods.Forever, Tuple.Create(new DateTime(2000, 1, 1), today.AddDays(1)) },
                { ReportTimePeriods.Custom, Tuple.Create(new DateTime(2024, 3, 5), new DateTime(2024, 3, 8)) }
            };

            foreach (var period in expected)
            {
                selector.TimePeriod = period.Key;
                selector.GetReportTimes();

                Assert.Equal(period.Key, sink.Dates.Item1);
                Assert.Equal(period.Value.Item1.AddHours(16), sink.Dates.Item2);
                Assert.Equal(period.Value.Item2.AddHours(2), sink.Dates.Item3);
            }
            // The last period set was Custom, which leaves the selector in custom-date mode.
            Assert.True(selector.IsCustomDate);

            // A business day within the calendar day ends the same day.
            selector.DayStartsTime = today;
            selector.DayEndsTime = today.AddDays(1).AddSeconds(-1);
            selector.TimePeriod = ReportTimePeriods.Yesterday;
            selector.GetReportTimes();
            // Yesterday now runs from yesterday 00:00 to one second before today.
            Assert.Equal(today.AddDays(-1), sink.Dates.Item2);
            Assert.Equal(today.AddSeconds(-1), sink.Dates.Item3);

            // Only the times of day count, not the dates they were entered on.
            selector.DayStartsTime = today.AddDays(1);
            selector.GetReportTimes();
            Assert.Equal(today.AddSeconds(-1), sink.Dates.Item3);
        }

        [Fact]
        public void PourSizeSearchLeavesOutKegsFarFromTheirSizeAndProposesTheBestFittingSize()
        {
            // Every pour is a pint shown as 16 and set to 15.5 from a 1984 oz keg, so Count pours
            // draw Count × 15.5 oz. That gives 1550 and 1705 oz for the first two kegs, within 30%
            // of the keg size.
            LevelAccuracyReportItem Pour(Guid keg, double count) => new LevelAccuracyReportItem
            {
                ContainerId = keg, KegSize = 1984, DisplayName = "Pint", DisplaySize = 16, ActualSize = 15.5, Count = count
            };
            var report = new LevelAccuracyReportingViewModel
            {
                LevelAccuracyReportItems = new ObservableCollection<LevelAccuracyReportItem>
                {
                    Pour(Guid.NewGuid(), 100),
                    Pour(Guid.NewGuid(), 110),
                    // 3100 oz out of a 1984 oz keg: more than 30% off, so not analysed.
                    Pour(Guid.NewGuid(), 200)
                }
            };

            report.AnaylzeAccuracyData();

            // All pours share one display name, so one proposal comes back, keeping the current
            // and shown sizes beside the searched one.
            var proposal = Assert.Single(report.LevelAnalysisItems);
            Assert.Equal("Pint", proposal.DisplayName);
            Assert.Equal(15.5, proposal.CurrentActualSize);
            Assert.Equal(16, proposal.DisplaySize);
            // Steps of 1, 0.5, 0.25 ... upwards until the average variance moves by under 0.001;
            // with the third keg counted the search would stop at 17.
            Assert.Equal(17.484375, proposal.ProposedActualSize, 6);
        }

        [Fact]
        public void SalesAreAveragedPerWeekdayAndHourOverTheDaysThatSold()
        {
            // Sale times are built as local times and stored in UTC, and the hours asserted below
            // are local ones.
            DateTime Sold(int day, int hour, int minute) => new DateTime(2026, 12, day, hour, minute, 0, DateTimeKind.Local).ToUniversalTime();
            // Every request gets the same six sales, whatever its path.
            var dashboard = new ReportDashboard
            {
                Answer = path => new List<ItemSale>
                {
                    new ItemSale { DateSold = Sold(7, 17, 10), Price = 5 },      // Monday
                    new ItemSale { DateSold = Sold(7, 17, 50), Price = 7, Voided = true },
                    new ItemSale { DateSold = Sold(14, 17, 20), Price = 6 },     // the next Monday
                    new ItemSale { DateSold = Sold(7, 20, 5), Price = 4 },
                    new ItemSale { DateSold = Sold(8, 17, 0), Price = 3 },       // Tuesday
                    new ItemSale { DateSold = Sold(14, 15, 0), Price = 2 }       // an earlier hour seen last
                }
            };
            var state = CurrentLocalState.GetCurrentLocalState();
            // The report is given a venue if no earlier test in the shared session has set one.
            state.StoreLocation = state.StoreLocation ?? new StoreLocation { CompanyId = "c1", LocationId = "l1" };
            var report = new RegionalSalesTime(dashboard, new Mediator());

            // The custom range from 7 to 15 December covers two Mondays and one Tuesday.
            report.InitialGenerateReport(Tuple.Create(ReportTimePeriods.Custom, new DateTime(2026, 12, 7), new DateTime(2026, 12, 15)));

            var path = Assert.Single(dashboard.Paths);
            Assert.StartsWith("ItemSales/", path);
            Assert.Contains("/Tap/", path);
            var fivePm = report.MonSalesReportItems.Single(i => i.Hour == 17);
            Assert.Equal(5.5, fivePm.Sales, 6);      // (5 + 6) over two Mondays; the voided sale adds nothing
            Assert.Equal(1.5, fivePm.Count, 6);      // but is counted
            // The 20:00 hour sold on only one Monday, so its 4 is divided by one day, not two.
            Assert.Equal(4, report.MonSalesReportItems.Single(i => i.Hour == 20).Sales, 6);
            // Hours are listed in ascending order.
            Assert.Equal(new[] { 15, 17, 20 }, report.MonSalesReportItems.Select(i => i.Hour));
            Assert.Equal(3, Assert.Single(report.TueSalesReportItems).Sales, 6);
            Assert.Empty(report.SunSalesReportItems);
            // The report clears its busy flag once the sales are processed.
            Assert.False(report.GeneratingReport);
        }

        [Fact]
        public void ExportRowsHoldOneKegOrBottlePerLineAndMarkBadData()
        {
            // The keg's producer list and storage location hold commas, and its style name has a
            // trailing space, so its row shows how the export cleans values.
            var beer = new Beer { Abv = 6, CustomDescription = "Hazy" };
            var keg = new MenuItem
            {
                MenuItemDisplayDetail = new MenuItemDisplayDetail { DisplayGroup = "", DisplayName = "Tap 3", StorageLocation = new StorageLocation { StorageLocationName = "Cooler, back" } },
                MenuItemProductDetail = new Keg
                {
                    Beverage = beer, BeverageType = "Beer", FullProducerList = "North, South", BeverageNameWithVintage = "Haze", FullStyleName = "NEIPA ",
                    KegType = "Sixtel", Notes = "fresh", Prices = new List<ItemPrice> { new ItemPrice { DisplayName = "Pint", Price = 7 } }
                }
            };
            var bottle = new MenuItem
            {
                MenuItemDisplayDetail = new MenuItemDisplayDetail(),
                MenuItemProductDetail = new BottleSupply
                {
                    Beverage = beer, BeverageType = "Beer", FullProducerList = "North", BeverageNameWithVintage = "Haze", FullStyleName = "NEIPA",
                    NbrPerCase = 24, Prices = new List<ItemPrice>()
                }
            };
            var export = new DataExportViewModel { DataToExport = "Kegs On Tap" };
            var csv = new StringBuilder();

            // The first keg row is complete, and the second, with no storage location, ends in Bad
            // Data. The export then switches to the bottle list and appends the bottle.
            export.AppendKegItem(csv, keg);
            keg.MenuItemDisplayDetail.StorageLocation = null;
            export.AppendKegItem(csv, keg);
            export.DataToExport = "Bottle List";
            export.AppendBottleItem(csv, bottle);

            var rows = csv.ToString().Split(Environment.NewLine);
            var cells = rows[0].Split(',');
            // Commas inside values become semicolons and the style name is trimmed, so the columns
            // do not shift. Notes and description are quoted, and prices are written as
            // name|price.
            Assert.Equal(new[] { "Tap 3", "Beer", "North; South", "Haze", "NEIPA", "6" }, cells.Take(6));
            Assert.Equal("Cooler; back", cells[16]);
            Assert.Equal("\"fresh\"", cells[17]);
            Assert.Equal("\"Hazy\"", cells[18]);
            Assert.Equal("Pint|7", cells[19]);
            Assert.EndsWith("Bad Data", rows[1]);
            // A bottle row has no display name and starts with the beverage type, and its case
            // count sits in column 10.
            Assert.StartsWith("Beer,North,Haze,NEIPA,6,", rows[2]);
            Assert.Equal("24", rows[2].Split(',')[10]);
        }
    }
}
