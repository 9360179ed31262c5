using System;
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Operation.Models;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.MeadModels;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
	/// <summary>
	/// Builds chart bars for mead kegs from the style tree. SetStyleList must run before
	/// ClassifyProducts, which must run before GetSelectedProducts, because both read the lists it
	/// stores.
	/// </summary>
	public class MeadStylePerformanceClassifier : IBeveragePerformanceClassifier
	{
		#region private member variables

		private List<MenuItem>			_products;
		private List<MeadStyle>			_meadStyleList;
		private BeverageStyleTreeItem	_selectedStyle;
		private string					_selectedCategory;

		#endregion

		#region interface methods

		public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
		{
			_selectedStyle = beverageStyleTreeItem;
			_selectedCategory = beverageCategory;

			// Keeps only kegs with a Mead beverage and a style, so the casts and .MeadStyle reads
			// below cannot hit null. Every kept item's detail must be a Keg, or the (Keg) casts
			// throw.
			_products = products
				.Where(p =>
					p.MenuItemProductDetail.Beverage != null &&
					p.MenuItemProductDetail.BeverageType == "Mead" &&
					(string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory) &&
					((Mead)p.MenuItemProductDetail.Beverage).MeadStyle != null)
				.ToList();

			string selectedMeadStyleId	= null;

			if (_selectedStyle != null)
			{
				selectedMeadStyleId = _selectedStyle.BeverageStyleId;
			}

			List<ReportItem> reportItemList	= new List<ReportItem>();
			List<MeadStyle> iMeadStyles;

			if (beverageStyleTreeItem != null)
			{
				// get the Mead beverages in this style
				var beverageProducts = _products
					.Where(p => p.MenuItemProductDetail.Beverage != null && ((Mead)p.MenuItemProductDetail.Beverage).MeadStyle.Id == selectedMeadStyleId)
					.ToList();

				// if we found some, then create the ReportItem and add it to the list
				if (beverageProducts.Count > 0)
				{
					// Bar for the selected style itself counts only kegs whose own style is that
					// style, not descendants. The child bars below include descendants, so one keg
					// can be in several bars.
					ReportItem reportItem = new ReportItem()
					{
						Classifier					= beverageStyleTreeItem.BeverageStyleName,
						ClassifierId				= beverageStyleTreeItem.BeverageStyleId,
						AverageTimeOn               = beverageProducts.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn) / 60,
						AverageGeneratedIncome      = beverageProducts.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
						AverageIncomePerHour        = beverageProducts.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? (((Keg)a.MenuItemProductDetail).GeneratedIncome / ((Keg)a.MenuItemProductDetail).TimeOn) * 60 : 0),
						AverageProfitPerHour        = beverageProducts.Average(a => (((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg)a.MenuItemProductDetail).KegPrice != null ? ((((Keg)a.MenuItemProductDetail).GeneratedIncome - (double)((Keg)a.MenuItemProductDetail).KegPrice.Value) / ((Keg)a.MenuItemProductDetail).TimeOn) * 60 : 0)),
						AveragePercentConsumptionBySample = beverageProducts.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples ?? 0) * 100
					};
					reportItemList.Add(reportItem);
				}

				// get any Styles of Mead that descend from this style
				iMeadStyles = _meadStyleList
					.Where(bs => bs.ParentIds.Contains(selectedMeadStyleId))
					.ToList();

			}
			else
			{
				// this is the top level Mead category - get the Mead Styles picked out by IsLeafStyle
				iMeadStyles = _meadStyleList
					.Where(IsLeafStyle)
					.ToList();
			}
			
			// now iterate through the list of beverage Styles at the next level (or the top if this is the category selected)
			foreach (MeadStyle iMeadStyle in iMeadStyles)
			{
				// select out the beverages in each Style at this level

				var iProducts = _products
					.Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, iMeadStyle))
					.ToList();

				// if we found some, then create the ReportItem and add it to the list

				if (iProducts.Count > 0)
				{
					var reportItem = new ReportItem()
					{
						Classifier						= iMeadStyle.StyleName,
						ClassifierId					= iMeadStyle.Id,
						AverageTimeOn					= iProducts.Average(p => ((Keg)p.MenuItemProductDetail).TimeOn) / 60,
						AverageGeneratedIncome			= iProducts.Average(p => ((Keg)p.MenuItemProductDetail).GeneratedIncome),
						AverageIncomePerHour			= iProducts.Average(p => ((Keg)p.MenuItemProductDetail).TimeOn > 0 ? (((Keg)p.MenuItemProductDetail).GeneratedIncome / ((Keg)p.MenuItemProductDetail).TimeOn) * 60 : 0),
						AverageProfitPerHour			= iProducts.Average(p => ((Keg)p.MenuItemProductDetail).TimeOn > 0 && ((Keg)p.MenuItemProductDetail).KegPrice != null ? ((((Keg)p.MenuItemProductDetail).GeneratedIncome - (double)((Keg)p.MenuItemProductDetail).KegPrice.Value) / ((Keg)p.MenuItemProductDetail).TimeOn) * 60 : 0),
						AveragePercentConsumptionBySample = iProducts.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples ?? 0) * 100
					};
					reportItemList.Add(reportItem);
				}
			}

			var returnList = reportItemList.ToList();
			return returnList;
		}

		/// <summary>
		/// Given the string that was selected in the chart, returns the list of appropriate MenuItems, based on
		/// what criteria is being used to classify them by.
		/// </summary>
		/// <param name="selectionCriteria"></param>
		/// <returns></returns>
		public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
		{
			// The bar for the picked style is matched by name and returns only kegs directly in
			// that style, mirroring how its bar was built.
			if (_selectedStyle != null && selectionCriteria == _selectedStyle.BeverageStyleName)
			{
				// we selected the bar that represents the category we selected in the pick list
				return _products
					.Where(p =>
						p.MenuItemProductDetail	.Beverage			!= null			&&
						p.MenuItemProductDetail	.BeverageType		== "Mead"		&&
						((Mead)p.MenuItemProductDetail.Beverage).MeadStyle.Id	== _selectedStyle.BeverageStyleId);
			}

			// selectionCriteria must name a style in the list. Otherwise this is null and
			// KegIsInStyle throws once the query is enumerated.
			MeadStyle detailMeadStyle = _meadStyleList.FirstOrDefault(b => b.StyleName == selectionCriteria);

			IEnumerable<MenuItem> returnList = _products
				.Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, detailMeadStyle));

			return returnList;
		}

		public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
		{
			// we don't need it in this case
		}

		public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
		{
			// Cast throws InvalidCastException if any style is not a MeadStyle.
			_meadStyleList = beverageStyles.Cast<MeadStyle>().ToList();
		}

		public void SetCategoryList(IEnumerable<string> beveragCategories)
		{
			// we don't need it in this case
		}

		#endregion

		#region private methods

		/// <summary>
		/// determines whether or not a given Keg is in a given Style.  It does this 
		/// by checking the list of styles and walking up the tree
		/// until it hits the root or the style we are checking for.  If
		/// it hits the style we are checking for, it returns true, otherwise
		/// it returns false.  This makes it easy to have a keg in multiple
		/// styles
		/// </summary>
		/// <param name="keg"></param>
		/// <param name="meadStyle"></param>
		/// <returns></returns>
		private bool KegIsInStyle(Keg keg, MeadStyle meadStyle)
		{
			// Needs a Mead keg with a non-null style. Only the first parent found in the list is
			// followed, so with several ParentIds the others are not walked. Parent links must not
			// loop, or the walk never ends.
			bool b				= false;

			MeadStyle styleToCheck	= ((Mead)keg.Beverage).MeadStyle;

			if (styleToCheck.Id == meadStyle.Id)
			{
				b = true;
			}
			else
			{
				while (styleToCheck != null)
				{
					MeadStyle parentBeverageStyle = _meadStyleList
						.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
					if (parentBeverageStyle != null && meadStyle.Id == parentBeverageStyle.Id)
					{
						b = true;
						break;
					}
					styleToCheck = parentBeverageStyle;
				}
			}

			return b;
		}

		/// <summary>
		/// walks up from this style through its parents (stopping at a style without parents) and
		/// returns true if exactly one of the styles passed on the way has products
		/// </summary>
		/// <param name="meadStyle"></param>
		/// <returns></returns>
		private bool IsLeafStyle(MeadStyle meadStyle)
		{
			bool b				= false;

			var meadStyleToCheck = meadStyle;
			
			while (meadStyleToCheck != null && meadStyleToCheck.ParentIds.Count > 0)
			{
				bool hasProducts = _products.Any(p => ((Mead)p.MenuItemProductDetail.Beverage).MeadStyle.Id == meadStyleToCheck.Id);
				if (hasProducts)
				{
					if (!b)
					{
						b = true;
					}
					else
					{
						b = false;
						break;
					}
				}
				meadStyleToCheck = _meadStyleList
					.FirstOrDefault(bs => meadStyleToCheck.ParentIds.Contains(bs.Id));
			}

			return b;
		}

		#endregion
	}
}
