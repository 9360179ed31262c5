/*
 * Feeds hand-built keg menu items through the beverage performance classifiers and checks the
 * report rows they return, named by each row's Classifier text, and the averages on them. Each
 * test first gives a classifier the beverage types or the style tree it works over. It then calls
 * ClassifyProducts with an optional selected style and category. GetSelectedProducts afterwards
 * returns the kegs behind one row of the latest classification. Times go in as minutes and come
 * back as hours, so per-hour figures divide a keg's income by its minutes over 60.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Common.Models.CiderModels;
using ZalroDex.Common.Models.CoffeeModels;
using ZalroDex.Common.Models.MeadModels;
using ZalroDex.Operation.BeveragePerformanceClassifiers;
using ZalroDex.Operation.Models;

namespace ZalroDex.Tests.OperationReports
{
    /// <summary>
    /// The beverage performance report's classifiers, one family at a time: rows by a field, by
    /// ABV band, by beverage within one type, and by style.
    /// </summary>
    public class ClassifierTests
    {
        /// <summary>
        /// Builds a menu item whose product detail is a keg with the given name, beverage, type,
        /// category, minutes on tap and income. Price, sample share and distributor stay null
        /// unless given, so the tests can show how a missing value counts.
        /// </summary>
        private static MenuItem Keg(string name, Beverage beverage, string type, string category, double timeOn, double income,
            double? price = null, double? samples = null, string distributor = null)
        {
            return new MenuItem
            {
                MenuItemProductDetail = new Keg
                {
                    FullBeverageName = name, Beverage = beverage, BeverageType = type, BeverageCategory = category,
                    TimeOn = timeOn, GeneratedIncome = income, KegPrice = price, PercentConsumedBySamples = samples,
                    FromDistributor = distributor
                }
            };
        }

        /// <summary>
        /// Reduces report rows to their names in the order the classifier returned them, so row
        /// order is asserted along with the names.
        /// </summary>
        private static string[] Rows(IEnumerable<ReportItem> items) => items.Select(r => r.Classifier).ToArray();

        [Fact]
        public void BeverageRowsAverageTheirKegsPerHourWithinTheTypesAndCategory()
        {
            // Only the two IPA kegs are both Beer and Draft: the Stout is Cask and the Cider is
            // outside the type list, so one row remains.
            var products = new[]
            {
                Keg("IPA", new Beer(), "Beer", "Draft", 120, 300, price: 100, samples: 0.1),
                Keg("IPA", new Beer(), "Beer", "Draft", 60, 60),
                Keg("Stout", new Beer(), "Beer", "Cask", 60, 90, price: 30),
                Keg("Dry", new Cider(), "Cider", "Draft", 60, 90)
            };
            var classifier = new BeveragePerformanceClassifier();
            classifier.SetBeverageTypeList(new[] { "Beer" });

            var row = Assert.Single(classifier.ClassifyProducts(products, null, "Draft"));

            Assert.Equal("IPA", row.Classifier);
            Assert.Equal(1.5, row.AverageTimeOn, 6);                 // (120 + 60) / 2 minutes, in hours
            Assert.Equal(180, row.AverageGeneratedIncome, 6);
            Assert.Equal(105, row.AverageIncomePerHour, 6);          // (150 + 60) / 2
            Assert.Equal(50, row.AverageProfitPerHour, 6);           // (100 + 0: no keg price) / 2
            // The first keg's 0.1 share reads as 10 percent and the second keg has none, so the
            // row averages 5.
            Assert.Equal(5, row.AveragePercentConsumptionBySample, 6);
            Assert.Equal(2, classifier.GetSelectedProducts("IPA").Count());

            // Without a category both Beer rows appear, IPA before Stout in the kegs' order, and
            // the Cider still stays out.
            var all = classifier.ClassifyProducts(products, null, null);
            Assert.Equal(new[] { "IPA", "Stout" }, Rows(all));
        }

        [Fact]
        public void AProducerRowDrillsDownToAllItsKegsCollaborationsIncluded()
        {
            var north = new Brewery { Id = "n", ProducerName = "North" };
            var collaboration = Keg("Joint IPA", new Beer { BeverageProducer = north }, "Beer", "Draft", 60, 60);
            // The producer list names two producers, yet the keg is counted under its beverage's
            // own producer, North, and no South row appears.
            collaboration.MenuItemProductDetail.FullProducerList = "North/South";
            var products = new[] { collaboration, Keg("Pils", new Beer { BeverageProducer = north }, "Beer", "Draft", 60, 60) };
            var classifier = new ProducerPerformanceClassifier();
            classifier.SetBeverageTypeList(new[] { "Beer" });

            Assert.Equal(new[] { "North" }, Rows(classifier.ClassifyProducts(products, null, null)));
            Assert.Equal(2, classifier.GetSelectedProducts("North").Count());
        }

        [Fact]
        public void GroupingClassifiersKeyRowsByTheirOwnField()
        {
            var products = new[]
            {
                Keg("IPA", new Beer(), "Beer", "Draft", 60, 60, distributor: "North"),
                Keg("Dry", new Cider(), "Cider", "Cask", 60, 60, distributor: "South"),
                Keg("Pils", new Beer(), "Beer", "Cask", 60, 60, distributor: "North")
            };
            var byType = new BeverageTypePerformanceClassifier();
            byType.SetBeverageTypeList(new[] { "Beer", "Cider" });
            var byCategory = new BeverageCategoryPerformanceClassifier();
            byCategory.SetBeverageTypeList(new[] { "Beer", "Cider" });
            var byDistributor = new DistributorPerformanceClassifier();
            byDistributor.SetBeverageTypeList(new[] { "Beer", "Cider" });
            // The distributor classifier is also given an empty style list before it classifies.
            byDistributor.SetStyleList(new List<BeverageStyle>());

            // Each classifier keys rows by its own field on the keg, in order of first appearance.
            // The two North kegs share one distributor row, so its drill-down holds two.
            Assert.Equal(new[] { "Beer", "Cider" }, Rows(byType.ClassifyProducts(products, null, null)));
            Assert.Equal(new[] { "Draft", "Cask" }, Rows(byCategory.ClassifyProducts(products, null, null)));
            Assert.Equal(new[] { "North", "South" }, Rows(byDistributor.ClassifyProducts(products, null, null)));
            Assert.Equal(2, byDistributor.GetSelectedProducts("North").Count());
        }

        [Fact]
        public void AbvBandsAreWholePercentsAndAStyleKeepsItsSubstyles()
        {
            // Pale Ale names Ale as its parent, so selecting Ale takes in Pale Ale kegs, while
            // Lager stands alone.
            var ale = new BeerStyle { Id = "ale", StyleName = "Ale" };
            var pale = new BeerStyle { Id = "pale", StyleName = "Pale Ale", ParentIds = new List<string> { "ale" } };
            var lager = new BeerStyle { Id = "lager", StyleName = "Lager" };
            var products = new[]
            {
                Keg("A", new Beer { Abv = 5.7, BeerStyle = pale }, "Beer", null, 60, 60),
                Keg("B", new Beer { Abv = 5.1, BeerStyle = ale }, "Beer", null, 60, 60),
                Keg("C", new Beer { Abv = 4.9, BeerStyle = lager }, "Beer", null, 60, 60),
                Keg("D", new Beer { Abv = null, BeerStyle = pale }, "Beer", null, 60, 60)
            };
            var classifier = new AbvPerformanceClassifier();
            classifier.SetStyleList(new List<BeverageStyle> { ale, pale, lager });

            // A band is the ABV cut down to a whole percent: 5.7 and 5.1 both give 5%, 4.9 gives
            // 4%, and the keg with no ABV lands in 0%.
            Assert.Equal(new[] { "5%", "4%", "0%" }, Rows(classifier.ClassifyProducts(products, null, null)));

            // With Ale selected, C's Lager keg is left out, leaving A and B in 5% and D in 0%; the
            // drill-down below follows this latest classification.
            var aleRows = classifier.ClassifyProducts(products, new BeverageStyleTreeItem { BeverageStyleId = "ale" }, null);
            Assert.Equal(new[] { "5%", "0%" }, Rows(aleRows));
            Assert.Equal(new[] { "A", "B" }, classifier.GetSelectedProducts("5%").Select(p => p.MenuItemProductDetail.FullBeverageName));
        }

        [Fact]
        public void FilteredRowsStayInTheirTypeAndCategoryWithOrWithoutAStyle()
        {
            var espresso = new CoffeeStyle { Id = "espresso", StyleName = "Espresso" };
            // Ristretto is a child of Espresso, so selecting Espresso keeps the ristretto keg and
            // drops the drip kegs.
            var ristretto = new CoffeeStyle { Id = "ristretto", StyleName = "Ristretto", ParentIds = new List<string> { "espresso" } };
            var drip = new CoffeeStyle { Id = "drip", StyleName = "Drip" };
            var products = new[]
            {
                Keg("Short", new Coffee { CoffeeStyle = ristretto }, "Coffee", "Hot", 60, 60),
                Keg("House", new Coffee { CoffeeStyle = drip }, "Coffee", "Hot", 60, 60),
                Keg("Cold Brew", new Coffee { CoffeeStyle = drip }, "Coffee", "Cold", 60, 60),
                Keg("IPA", new Beer(), "Beer", "Hot", 60, 60)
            };
            var classifier = new CoffeeFilteredPerformanceClassifier();
            classifier.SetStyleList(new List<BeverageStyle> { espresso, ristretto, drip });

            // The category filter keeps only Coffee kegs in Hot: Cold Brew is in another category,
            // and the IPA, though Hot, is Beer.
            Assert.Equal(new[] { "Short", "House" }, Rows(classifier.ClassifyProducts(products, null, "Hot")));
            Assert.Equal(new[] { "Short" }, Rows(classifier.ClassifyProducts(products, new BeverageStyleTreeItem { BeverageStyleId = "espresso" }, "Hot")));

            // A keg of the type whose beverage is missing is in no style.
            var melomel = new MeadStyle { Id = "melomel", StyleName = "Melomel" };
            var meads = new MeadFilteredPerformanceClassifier();
            meads.SetStyleList(new List<BeverageStyle> { melomel });
            // The second keg has no beverage at all, so with Melomel selected it yields no row.
            var meadKegs = new[] { Keg("Berry", new Mead { MeadStyle = melomel }, "Mead", null, 60, 60), Keg("Unknown", null, "Mead", null, 60, 60) };
            Assert.Equal(new[] { "Berry" }, Rows(meads.ClassifyProducts(meadKegs, new BeverageStyleTreeItem { BeverageStyleId = "melomel" }, null)));
        }

        [Fact]
        public void StyleRowsAreTheSelectedStyleThenItsChildrenOrElseTheLeafStyles()
        {
            var cider = new CiderStyle { Id = "cider", StyleName = "Cider" };
            var modern = new CiderStyle { Id = "modern", StyleName = "Modern", ParentIds = new List<string> { "cider" } };
            var dry = new CiderStyle { Id = "dry", StyleName = "Dry", ParentIds = new List<string> { "modern" } };
            // Cider is the root, Modern its child, and Dry and Sweet are Modern's children, so
            // only Dry and Sweet are leaves.
            var sweet = new CiderStyle { Id = "sweet", StyleName = "Sweet", ParentIds = new List<string> { "modern" } };
            var styles = new List<BeverageStyle> { cider, modern, dry, sweet };
            var dryKeg = Keg("Bone Dry", new Cider { CiderStyle = dry }, "Cider", null, 60, 120);
            var sweetKeg = Keg("Honeycrisp", new Cider { CiderStyle = sweet }, "Cider", null, 60, 60);
            var modernKeg = Keg("New World", new Cider { CiderStyle = modern }, "Cider", null, 60, 30);
            var classifier = new CiderStylePerformanceClassifier();
            classifier.SetStyleList(styles);

            // With no style selected, the rows are the leaf styles only, not Cider or Modern.
            var leaves = classifier.ClassifyProducts(new[] { dryKeg, sweetKeg }, null, null);
            Assert.Equal(new[] { "Dry", "Sweet" }, Rows(leaves));

            // Selecting Modern gives its own row first, then one row per child.
            var selected = classifier.ClassifyProducts(new[] { dryKeg, sweetKeg, modernKeg }, new BeverageStyleTreeItem { BeverageStyleId = "modern", BeverageStyleName = "Modern" }, null);
            Assert.Equal(new[] { "Modern", "Dry", "Sweet" }, Rows(selected));
            // The Modern row counts only the keg styled Modern itself, 30 of income over one hour,
            // and not the Dry and Sweet kegs below it, as its drill-down shows.
            Assert.Equal(30, selected[0].AverageGeneratedIncome, 6);
            Assert.Equal(new[] { "New World" }, classifier.GetSelectedProducts("Modern").Select(p => p.MenuItemProductDetail.FullBeverageName));
        }
    }
}
