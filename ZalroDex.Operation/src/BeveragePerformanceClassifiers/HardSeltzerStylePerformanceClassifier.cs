using System;
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.HardSeltzerModels;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
	/// <summary>
	/// Call SetStyleList before ClassifyProducts, and ClassifyProducts before GetSelectedProducts,
	/// because each later call reads the state the earlier one stores.
	/// </summary>
	public class HardSeltzerStylePerformanceClassifier : IBeveragePerformanceClassifier
	{
		// Class variables
		private List<MenuItem> _products;
		private List<HardSeltzerStyle> _HardSeltzerStyleList;
		private BeverageStyleTreeItem _selectedStyle;
		private string _selectedCategory;

		// Classify the products passed in based on Hard Seltzer style
		public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem,
					   string beverageCategory)
		{
			// Save the selected style and category
			_selectedStyle = beverageStyleTreeItem;
			// These are kept so GetSelectedProducts can rebuild the same selection later.
			_selectedCategory = beverageCategory;

			// Get a subset of the product list to evaluate
			_products = products.Where(
				p => p.MenuItemProductDetail.Beverage != null 
				  && p.MenuItemProductDetail.BeverageType == "Hard Seltzer"
				  && (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory)
				  && ((HardSeltzer)p.MenuItemProductDetail.Beverage).HardSeltzerStyle != null).ToList();  

			string selectedHardSeltzerStyleId = null;
			// Determine if we're evaluating a single Hard Seltzer style or all Hard Seltzer styles
			if (_selectedStyle != null) selectedHardSeltzerStyleId = _selectedStyle.BeverageStyleId;

			// Create a list of ReportItems to hold results
			List<ReportItem> reportItems = new List<ReportItem>();

			// Get the list of styles to evaluate
			List<HardSeltzerStyle> evalHardSeltzerStyles;
			if (beverageStyleTreeItem != null)
			{
				// We're evaluatng a "parent" Hard Seltzer style
				// Get kegs explicitly tagged with that Hard Seltzer Style. Note, in an unusual case this list could be null.
				var productInSelectedStyle = _products.Where(p => ((HardSeltzer)p.MenuItemProductDetail.Beverage).HardSeltzerStyle.Id == selectedHardSeltzerStyleId).ToList();
				// Enumerable.Average throws on an empty sequence, so this line is built only when
				// some keg is tagged with the selected style itself.
				if (productInSelectedStyle.Count > 0)
				{
					// TimeOn is divided by 60 for hours and income is scaled by 60 to get a
					// per-hour rate. For example, TimeOn 120 and income 300 give 2 hours and 150
					// per hour. Kegs with TimeOn 0 or no KegPrice add 0 but still count in the
					// average.
					var reportItem = new ReportItem
					{
						Classifier = beverageStyleTreeItem.BeverageStyleName,
						ClassifierId = beverageStyleTreeItem.BeverageStyleId,
						AverageTimeOn = productInSelectedStyle.Average(a => a.MenuItemProductDetail.TimeOn) / 60,
						AverageGeneratedIncome = productInSelectedStyle.Average(a => a.MenuItemProductDetail.GeneratedIncome),
						AverageIncomePerHour = productInSelectedStyle.Average(a =>
							(a.MenuItemProductDetail.TimeOn > 0) ? a.MenuItemProductDetail.GeneratedIncome / a.MenuItemProductDetail.TimeOn * 60 : 0),
						AverageProfitPerHour = productInSelectedStyle.Average(a =>
							(a.MenuItemProductDetail.TimeOn > 0 && (a.MenuItemProductDetail.KegPrice != null)) ?
									((a.MenuItemProductDetail.GeneratedIncome - (double)a.MenuItemProductDetail.KegPrice) / a.MenuItemProductDetail.TimeOn * 60) : 0),
						AveragePercentConsumptionBySample = productInSelectedStyle.Average(a =>
							a.MenuItemProductDetail.PercentConsumedBySamples ?? 0) * 100
					};
					// This line holds only kegs tagged with the parent itself. The lines that
					// follow take direct children only, and each gathers its own descendants.
					reportItems.Add(reportItem);
				}

				// Get child Hard Seltzer styles where the keg does not have an explicit Hard Seltzer style 
				// Note: there could be zero child Hard Seltzer styles
				evalHardSeltzerStyles = _HardSeltzerStyleList.Where(bs => bs.ParentIds.Contains(selectedHardSeltzerStyleId)).ToList();
			}
			else
			{
				// We're evaluating each Hard Seltzer style (excluding parent styles and those styles with no kegs simultaneously)
				evalHardSeltzerStyles = _HardSeltzerStyleList.Where(IsLeafStyle).ToList();
			}

			// Loop through the Hard Seltzer styles
			foreach (var HardSeltzerStyle in evalHardSeltzerStyles)
			{
				// Get the kegs that have that Hard Seltzer style
				var iHardSeltzerStyle = HardSeltzerStyle;
				// This matches the keg's own style or any ancestor, so a keg in a grandchild style
				// is counted under its child line.
				var productsInHardSeltzerStyle = _products.Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, iHardSeltzerStyle)).ToList();
				if (productsInHardSeltzerStyle.Count > 0)
				{
					var reportItem = new ReportItem
					{
						Classifier = HardSeltzerStyle.StyleName,
						ClassifierId = HardSeltzerStyle.Id,
						AverageTimeOn = productsInHardSeltzerStyle.Average(a => a.MenuItemProductDetail.TimeOn) / 60,
						AverageGeneratedIncome = productsInHardSeltzerStyle.Average(a => a.MenuItemProductDetail.GeneratedIncome),
						AverageIncomePerHour = productsInHardSeltzerStyle.Average(a =>
							(a.MenuItemProductDetail.TimeOn > 0) ? a.MenuItemProductDetail.GeneratedIncome / a.MenuItemProductDetail.TimeOn * 60 : 0),
						AverageProfitPerHour = productsInHardSeltzerStyle.Average(a =>
							(a.MenuItemProductDetail.TimeOn > 0 && (a.MenuItemProductDetail.KegPrice != null)) ?
								((a.MenuItemProductDetail.GeneratedIncome - (double)a.MenuItemProductDetail.KegPrice) / a.MenuItemProductDetail.TimeOn * 60) : 0),
						AveragePercentConsumptionBySample = productsInHardSeltzerStyle.Average(a =>
							a.MenuItemProductDetail.PercentConsumedBySamples ?? 0) * 100
					};
					reportItems.Add(reportItem);
				}
			}
			var results = reportItems.ToList();
			return results;
		}

		// Returns the products in the selected beverage category - either a single Hard Seltzer style or all Hard Seltzer styles
		public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
		{
			// The parent line is labelled with the style name and covers only kegs tagged with
			// that exact style, so it is matched here before any child lookup.
			if (_selectedStyle != null && selectionCriteria == _selectedStyle.BeverageStyleName)
			{
				return (_products.Where(p => p.MenuItemProductDetail.Beverage != null 
										  && p.MenuItemProductDetail.BeverageType == "Hard Seltzer"
									   && ((HardSeltzer)p.MenuItemProductDetail.Beverage).HardSeltzerStyle.Id == _selectedStyle.BeverageStyleId));
			}
			// selectionCriteria must name a style in the list. The result is lazy and reads
			// _products only when enumerated.
			var detailHardSeltzerStyle = _HardSeltzerStyleList.FirstOrDefault(b => b.StyleName == selectionCriteria);
			// KegIsInStyle will handle case where the keg does not have an explicit Hard Seltzer style
			return (_products.Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, detailHardSeltzerStyle)));
		}

		// No need to set beverage list (not needed for Hard Seltzer)
		public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
		{
		}

		// Set the Hard Seltzer styles that will be evaluated based on style
		public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
		{
			// Save Hard Seltzer styles as local list
			_HardSeltzerStyleList = beverageStyles.Cast<HardSeltzerStyle>().ToList();
		}

		// Category list is not needed for Hard Seltzer
		public void SetCategoryList(IEnumerable<string> beveragCategories)
		{
		}

		// Determine if the product belongs to the selected Hard Seltzer style
		private bool KegIsInStyle(Keg keg, HardSeltzerStyle HardSeltzerStyle)
		{
			bool result = false;
			// This walks the ancestor chain until no parent is found, so ParentIds must not form a
			// cycle.
			if (((HardSeltzer)keg.Beverage).HardSeltzerStyle.Id == HardSeltzerStyle.Id)       // Does the product have the Hard Seltzer style to evaluate?
				result = true;
			else
			{   // Check the Hard Seltzer style's ancestors to see if one of them is the Hard Seltzer style to evaluate 
				HardSeltzerStyle styleToCheck = ((HardSeltzer)keg.Beverage).HardSeltzerStyle;
				while (styleToCheck != null)
				{
					// When a style has several parents, only the first style in list order whose
					// Id is among them is followed.
					HardSeltzerStyle parentStyle = _HardSeltzerStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
					if (parentStyle != null && HardSeltzerStyle.Id == parentStyle.Id)
					{
						result = true;
						break;
					}
					styleToCheck = parentStyle;
				}
			}
			return result;
		}

		// Determine if product has only one level of Hard Seltzer styles, the style to be evaluated
		private bool IsLeafStyle(HardSeltzerStyle HardSeltzerStyle)
		{
			// This is true only when exactly one style on the chain from this style upward has
			// kegs tagged with it. The loop stops before a style without parents, so such styles
			// are never counted, and a style without parents always returns false. Example: with
			// root A, B under A and C under B, C is included when C or B has tagged kegs, but not
			// both.
			bool result = false;
			HardSeltzerStyle HardSeltzerStyleToCheck = HardSeltzerStyle;
			while (HardSeltzerStyleToCheck != null && HardSeltzerStyleToCheck.ParentIds.Count > 0)
			{
				var HardSeltzerStylePresent = _products.Any(p => 
						((HardSeltzer)p.MenuItemProductDetail.Beverage).HardSeltzerStyle.Id == HardSeltzerStyleToCheck.Id);
				if (HardSeltzerStylePresent)
				{
					if (!result)
						result = true;
					else
					{
						result = false;
						break;
					}
				}
				HardSeltzerStyleToCheck = _HardSeltzerStyleList.FirstOrDefault(bs =>
					HardSeltzerStyleToCheck.ParentIds.Contains(bs.Id));
			}
			return result;
		}
	}
}
