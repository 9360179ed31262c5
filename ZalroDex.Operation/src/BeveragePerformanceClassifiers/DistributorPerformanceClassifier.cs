/*
 * Groups menu items by the distributor they came from and averages each group's time on, income,
 * hourly income, hourly profit and sample consumption into one report item per distributor. When a
 * style is selected, SetStyleList must have run first, because the style lookup and the ancestor
 * walk both read the saved style list. ClassifyProducts keeps its filtered products so that
 * GetSelectedProducts can later return one distributor's items from the last run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
	public class DistributorPerformanceClassifier : IBeveragePerformanceClassifier
	{
		private IEnumerable<ReportItem> _unsortedReportItems;
		private List<MenuItem> _products;
		private List<string> _beverageTypes;
		private List<BeverageStyle> _beverageStyleList;
		private BeverageStyleTreeItem _selectedStyle;
		private string _selectedCategory;


		// Classify the products passed in based on Distributor
		public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
		{
			// Save the selected style and category
			_selectedStyle = beverageStyleTreeItem;
			_selectedCategory = beverageCategory;

			// Select the beverages from _products based on the selected beer style and category
			if (_selectedStyle != null)
			{
				// First throws if no saved style has the selected id.
				var iBeerStyle = _beverageStyleList.First(bs => bs.Id == _selectedStyle.BeverageStyleId);
				// A null or empty category keeps every category, and each product detail is cast
				// to Keg for the style check.
				_products = new List<MenuItem>(products.Where(p => (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory) && KegIsInStyle((Keg)p.MenuItemProductDetail, iBeerStyle)));
			}
			else 
				_products = new List<MenuItem>(products.Where(p => string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory));

			// Group the products
			_unsortedReportItems = _products.GroupBy(p => p.MenuItemProductDetail.FromDistributor).
				Select(g => new ReportItem
				{
					Classifier = g.Key,
					AverageTimeOn = g.Average(a => a.MenuItemProductDetail.TimeOn) / 60,
					AverageGeneratedIncome = g.Average(a => a.MenuItemProductDetail.GeneratedIncome),
					AverageIncomePerHour = g.Average(a =>
						(a.MenuItemProductDetail.TimeOn > 0) ? a.MenuItemProductDetail.GeneratedIncome / a.MenuItemProductDetail.TimeOn * 60 : 0),
					AverageProfitPerHour = g.Average(a =>
						(a.MenuItemProductDetail.TimeOn > 0 && (a.MenuItemProductDetail.KegPrice != null)) ?
							((a.MenuItemProductDetail.GeneratedIncome - (double)a.MenuItemProductDetail.KegPrice) / a.MenuItemProductDetail.TimeOn * 60) : 0),
					AveragePercentConsumptionBySample = g.Average(a => a.MenuItemProductDetail.PercentConsumedBySamples ?? 0) * 100
				});

			// The grouping query runs here. Per-hour figures multiply by 60 after dividing by
			// TimeOn, so income 120 over TimeOn 240 gives 30. A product with zero TimeOn adds 0 to
			// the per-hour averages rather than being left out.
			return _unsortedReportItems.ToList();
		}

		// Returns the products in the report item's selected distributor
		public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
		{
			// Matches the distributor string that ClassifyProducts used as Classifier, against the
			// products kept from its last call.
			return _products.Where(p => p.MenuItemProductDetail.FromDistributor == selectionCriteria);
		}


		// Save the beverage types
		public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
		{
			_beverageTypes = beverageTypes.ToList();
		}
		public void SetCategoryList(IEnumerable<string> beverageCategories)
		{
			// Not needed for distributor report
		}

		public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
		{
			// A null style list is stored as empty.
			_beverageStyleList = beverageStyles?.ToList() ?? new List<BeverageStyle>();
		}

		/// <summary>
		/// Returns true when the keg's own style matches, or when a walk up its parents reaches the
		/// style. Each step follows only the first saved style whose id is in ParentIds. For chain
		/// C to B to A, checking A tests C, then B, then finds A. The walk stops when no parent is
		/// found.
		/// </summary>
		private bool KegIsInStyle(Keg keg, BeverageStyle beerStyle)
		{
			bool result = false;
			if (keg.Beverage.BeverageStyle != null && keg.Beverage.BeverageStyle.Id == beerStyle.Id)       // Does the product have the beer style to evaluate?
				result = true;
			else
			{   // Check the style's ancestors
				BeverageStyle styleToCheck = keg.Beverage.BeverageStyle;
				while (styleToCheck != null)
				{
					BeverageStyle parentStyle = _beverageStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
					if (parentStyle != null && beerStyle.Id == parentStyle.Id)
					{
						result = true;
						break;
					}
					styleToCheck = parentStyle;
				}
			}
			return result;
		}
	}
}
