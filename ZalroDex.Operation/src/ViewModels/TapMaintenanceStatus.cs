/*
 * Holds one tap's row in the status table: its name and order, which cleaning is due next, days
 * since each cleaning, and days left on each schedule, which turns negative once overdue.
 */
namespace ZalroDex.Operation.ViewModels
{
    public class TapMaintenanceStatus
    {
        public string TapName { get; set; }

        public int TapOrder { get; set; }
        public string NextClean { get; set; }

        public int DaysSinceAcid { get; set; }
        public int DaysSinceAlkaline { get; set; }
        public int DaysSinceAdditionalCleaner { get; set; }

        public int DaysToAcid { get; set; }
        public int DaysToAlkaline { get; set; }
        public int DaysToAdditionalCleaner { get; set; }

        public int DaysSinceFaucetCleaned { get; set; }
        public int DaysSinceCouplerCleaned { get; set; }

        public TapMaintenanceStatus()
        {
        }
    }
}
