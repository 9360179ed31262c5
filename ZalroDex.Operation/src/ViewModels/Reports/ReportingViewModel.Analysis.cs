/*
 * Proposes a better actual pour size for each serving name in the level accuracy data.
 * AnaylzeAccuracyData first keeps only containers whose summed poured ounces are within 30% of
 * their keg size. For each display name it then searches for an actual size that lowers
 * AverageVariance, the mean deviation of poured ounces from keg size over containers that served
 * that name. The results go to LevelAnalysisItems.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalroDex.Common.Models.Reporting;
using MoreLinq;
using WPF.MVVMFramework.Common;

namespace ZalroDex.Operation.ViewModels.Reports;

/// <summary>
/// The pour-size analysis of the level accuracy report (no WPF types, so the tests build it).
/// </summary>
public partial class LevelAccuracyReportingViewModel : NotifyPropertyChangedBase
{
    private ObservableCollection<LevelAccuracyReportItem> _levelAccuracyReportItems;
    private ObservableCollection<LevelAnalysisItem> _levelAnalysisItems;

    /// <summary>
    /// A container whose poured ounces differ from its keg size by this fraction or more is left
    /// out of the analysis.
    /// </summary>
    private const double OutlierThreshold = 0.3;
    /// <summary>
    /// The search stops once a step changes the average variance by less than this amount.
    /// </summary>
    private const double Epsilon = 0.001;

    public ObservableCollection<LevelAccuracyReportItem> LevelAccuracyReportItems
    {
        get => _levelAccuracyReportItems;
        set
        {
            _levelAccuracyReportItems = value;
            OnPropertyChanged(() => LevelAccuracyReportItems);
        }
    }

    /// <summary>
    /// The sizes AnalyzeCommand proposes, one per serving name.
    /// </summary>
    public ObservableCollection<LevelAnalysisItem> LevelAnalysisItems
    {
        get => _levelAnalysisItems;
        set
        {
            _levelAnalysisItems = value;
            OnPropertyChanged(() => LevelAnalysisItems);
        }
    }

    internal void AnaylzeAccuracyData()
    {
        //First remove all items that have greater than a 30% difference between ounces consumend and
        //keg size
        var anaylyzableItems = new List<LevelAccuracyReportItem>();

        // Poured ounces per container are ActualSize times Count, summed over its rows. Example:
        // 20 pours of 14 oz plus 10 of 10 oz give 380 oz.
        foreach (var item in LevelAccuracyReportItems.GroupBy(la => la.ContainerId)
                     .Select(g => new { ContainerId = g.Key, OuncesConsumed = g.Sum(a => a.ActualSize * a.Count) }))
        {
            // KegSize comes from the container's first row, so all rows of a container are taken
            // to share one keg size.
            var logItem = LevelAccuracyReportItems.First(la => la.ContainerId == item.ContainerId);
            var kegSize = logItem.KegSize;
            // Example: 380 oz in a 400 oz keg gives |1 − 0.95| = 0.05, which is kept, while 250 oz
            // gives 0.375, which is dropped. A zero keg size never passes.
            if (Math.Abs(1 - (item.OuncesConsumed / kegSize)) < OutlierThreshold)
            {
                anaylyzableItems.AddRange(
                    LevelAccuracyReportItems.Where(la => la.ContainerId == item.ContainerId));
            }
        }

        // One entry per display name, largest display size first. The sizes read below come from
        // the first row with that name.
        var sizes = anaylyzableItems.DistinctBy(ai => ai.DisplayName).OrderByDescending(ai => ai.DisplaySize)
            .Select(ai => ai.DisplayName).ToList();
        var analysis = new List<LevelAnalysisItem>();

        foreach (var size in sizes)
        {
            bool targetSizeFound = false;

            var currentActualSize = anaylyzableItems.First(ai => ai.DisplayName == size).ActualSize;
            var displaySize = anaylyzableItems.First(ai => ai.DisplayName == size).DisplaySize;
            var currentTargetVariance = AverageVariance(size, currentActualSize, anaylyzableItems);
            // The first step is twice the gap between actual and display size. Example: actual 14
            // and display 16 test 18 first. With no gap, the first test equals the current size
            // and is accepted at once.
            var sizeChange = Math.Abs(currentActualSize - displaySize) * 2.0;
            var targetActualSize = currentActualSize;
            var analysisItem = new LevelAnalysisItem
                { DisplayName = size, CurrentActualSize = currentActualSize, DisplaySize = displaySize };

            // If a step barely changes the variance, the tested size is taken. If it lowers the
            // variance, the size moves there and the step halves. Otherwise the size steps back by
            // the same amount and the step is kept.
            do
            {
                var testTarget = currentActualSize + sizeChange;
                var newTargetVariance = AverageVariance(size, testTarget, anaylyzableItems);
                var varianceDifference = currentTargetVariance - newTargetVariance;

                if (Math.Abs(varianceDifference) < Epsilon)
                {
                    targetActualSize = testTarget;
                    targetSizeFound = true;
                }
                else if (varianceDifference > 0)
                {
                    currentTargetVariance = newTargetVariance;
                    sizeChange /= 2;
                    currentActualSize = testTarget;
                }
                else
                {
                    currentActualSize = currentActualSize - sizeChange;
                }
            } while (!targetSizeFound);

            analysisItem.ProposedActualSize = targetActualSize;
            analysis.Add(analysisItem);

        }

        LevelAnalysisItems = new ObservableCollection<LevelAnalysisItem>(analysis);
    }

    /// <summary>
    /// Returns the mean, over containers that served displayName, of |1 − poured/kegSize&gt;, with
    /// that name's pours recomputed at actualSize. It returns −1 when no container qualifies, and
    /// ouncesPoured counts containers, not ounces.
    /// </summary>
    private double AverageVariance(string displayName, double actualSize, List<LevelAccuracyReportItem> anaylyzableItems)
    {
        double ouncesPoured = 0;
        double currentVariance = 0;
        var currentWins = 0;
        var newWins = 0;

        foreach (var item in anaylyzableItems.GroupBy(la => la.ContainerId)
                     .Select(g => new
                     {
                         ContainerId = g.Key,
                         NewOuncesConsumed = g.Sum(a => (a.DisplayName == displayName ? actualSize : a.ActualSize) * a.Count),
                         OuncesConsumed = g.Sum(a => a.ActualSize * a.Count)
                     }))
        {
            // A container that never served this name is skipped, because its variance cannot
            // change.
            if (anaylyzableItems.Any(la => la.ContainerId == item.ContainerId && la.DisplayName == displayName))
            {
                var kegSize = anaylyzableItems.First(la => la.ContainerId == item.ContainerId).KegSize;

                // Example: 20 pours at 14 oz plus 100 other ounces in a 400 oz keg is 380 oz,
                // variance 0.05. At 15 oz it becomes 400 oz, variance 0.
                var variance = Math.Abs(1 - item.NewOuncesConsumed / kegSize);
                var currentVar = Math.Abs(1 - item.OuncesConsumed / kegSize);

                currentVariance += variance;

                if (variance <= currentVar)
                {
                    currentWins++;
                }
                else
                {
                    newWins++;
                }

             
                ouncesPoured++;
            }
        }

        // With no qualifying containers, −1 is compared in the search like any other variance.
        var averageVariance = ouncesPoured > 0 ? currentVariance / ouncesPoured : -1;
        
        return averageVariance;
    }
}

/// <summary>
/// One proposal per serving name: the display size and current actual size from its first row, and
/// the size the search settled on.
/// </summary>
public class LevelAnalysisItem
{
    public string DisplayName { get; set; }
    public double DisplaySize { get; set; }

    public double CurrentActualSize { get; set; }
    
    public double ProposedActualSize { get; set; }
}
