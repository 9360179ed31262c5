namespace ZalroDex.Operation.Models
{
    /// <summary>
    /// One row of a performance report: the averages of the products that a classifier put in one
    /// group (a style, a producer, a distributor, ...).
    /// </summary>
    public class ReportItem
    {
        public string Classifier { get; set; }
        public string ClassifierId { get; set; }
        public double AverageTimeOn { get; set; }
        public double AverageGeneratedIncome { get; set; }
        public double AverageIncomePerHour { get; set; }
        public double AverageProfitPerHour { get; set; }
        public double AveragePercentConsumptionBySample { get; set; }
    }
}
