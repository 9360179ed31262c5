using System;
using System.Linq;
using System.Collections.Generic;
using ZalroDex.Operation.Models;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.MeadModels;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
	public class MeadFilteredPerformanceClassifier : IBeveragePerformanceClassifier
	{
		#region private member variables

		private List<MenuItem>			_products;
		private List<MeadStyle>			_meadStyleList;	
		private BeverageStyleTreeItem	_selectedStyle;
		private string					_selectedCategory;

		#endregion

		#region interface functions

		/// <summary>
		/// this looks at the list of styles available for the Mead products, the selected Mead Style, and
		/// the selected Beverage Category, and produces the list of ReportItems that are shown on the chart
		/// </summary>
		/// <param name="products"></param>
		/// <param name="beverageStyleTreeItem"></param>
		/// <param name="beverageCategory"></param>
		/// <returns></returns>
		public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
		{
			// These fields are kept for GetSelectedProducts, which filters the same _products
			// list.
			_selectedStyle		= beverageStyleTreeItem;
			_selectedCategory	= beverageCategory;

			if (_selectedStyle != null)
			{
				// First throws if the selected style id is not in the style list, so SetStyleList
				// must run first with the full tree.
				MeadStyle iMeadStyle = _meadStyleList.First(bs => bs.Id == _selectedStyle.BeverageStyleId);

				// KegIsInStyle includes kegs in descendant styles, so a selected parent shows
				// every mead beneath it.
				_products = new List<MenuItem>(products.Where(p =>
					p.MenuItemProductDetail.BeverageType == "Mead" && (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory) && KegIsInStyle((Keg)p.MenuItemProductDetail, iMeadStyle)));
			}
			else
			{
				_products = new List<MenuItem>(products.Where(p => p.MenuItemProductDetail.BeverageType == "Mead" && (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory)));
			}

			// One bar per FullBeverageName, so kegs of the same mead are averaged together.
			// ClassifierId is left unset here. Rates use the same minute-to-hour scaling as the
			// style classifier: TimeOn 120 and income 300 give 2 hours and 150 per hour.
			var reportItems = _products.GroupBy(p => p.MenuItemProductDetail.FullBeverageName)
				.Select(g => new ReportItem()
				{
					Classifier					= g.Key,
					AverageTimeOn				= g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn) / 60,
					AverageGeneratedIncome		= g.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
					AverageIncomePerHour        = g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? (((Keg)a.MenuItemProductDetail).GeneratedIncome / ((Keg)a.MenuItemProductDetail).TimeOn) * 60 : 0),
					AverageProfitPerHour        = g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg)a.MenuItemProductDetail).KegPrice != null ? ((((Keg)a.MenuItemProductDetail).GeneratedIncome - (double)((Keg)a.MenuItemProductDetail).KegPrice.Value) / ((Keg)a.MenuItemProductDetail).TimeOn) * 60 : 0),
					AveragePercentConsumptionBySample = g.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples ?? 0) * 100
				});

			return reportItems.ToList();
		}

		/// <summary>
		/// Given the string that was selected in the chart, returns the list of appropriate MenuItems, based on
		/// what criteria is being used to classify them by.
		/// </summary>
		/// <param name="selectionCriteria"></param>
		/// <returns></returns>
		public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
		{
			// Matches bars by the same FullBeverageName key used for grouping. It is evaluated
			// lazily when enumerated.
			var selectedProducts = _products.Where(p => p.MenuItemProductDetail.FullBeverageName == selectionCriteria);

			return selectedProducts;
		}

		public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
		{
			// we don't need it in this case
		}

		public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
		{
			_meadStyleList = beverageStyles.Cast<MeadStyle>().ToList();
		}

		public void SetCategoryList(IEnumerable<string> beveragCategories)
		{
			// we don't need it in this case
		}

		#endregion

		#region private functions

		// determines whether or not a given Keg is in a given Mead Style.  It does this 
		// by checking the list of styles and walking up the tree
		// until it hits the root or the style we are checking for.  If
		// it hits the style we are checking for, it returns true, otherwise
		// it returns false.  This makes it easy to have a mead in multiple
		// styles
		private bool KegIsInStyle(Keg keg, MeadStyle meadStyle)
		{
			bool b				= false;
			// Needs keg.Beverage to be a Mead; one with no beverage or no style is in none. Only the first matching
			// parent is followed, and parent links must not loop.
			MeadStyle styleToCheck	= ((Mead)keg.Beverage)?.MeadStyle;
		
			if (styleToCheck != null && styleToCheck.Id == meadStyle.Id)
			{
				b = true;
			}
			else
			{
				while (styleToCheck != null)
				{
					MeadStyle parentMeadStyle = _meadStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
					if (parentMeadStyle != null && meadStyle.Id == parentMeadStyle.Id)
					{
						b = true;
						break;
					}
					styleToCheck = parentMeadStyle;
				}
			}
			return b;
		}

		#endregion
	}
}
