/*
 * Chooses the DataTemplate for a SurfacedVariable from its VariableType string, compared
 * case-insensitively. Margin, currency and percentage each get their own template, while number
 * and any other value get NumberTemplate. Items that are not a SurfacedVariable get null.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.ViewModels;
using log4net.Config;

namespace ZalroDex.Operation.Controls
{
    public class PricingFormulaValueTemplateSelector : DataTemplateSelector
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(
            typeof(PricingFormulaValueTemplateSelector));

        public PricingFormulaValueTemplateSelector()
        {
            // Each instance configures log4net from ZalroDex.Operation.exe.log4net, a relative
            // path resolved against the process's current directory.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
        }
        
        public DataTemplate MarginTemplate { get; set; }
        public DataTemplate CurrencyTemplate { get; set; }
        public DataTemplate PercentageTemplate { get; set; }
        public DataTemplate NumberTemplate { get;set;}
        
        public override DataTemplate
            SelectTemplate(object item, DependencyObject container)
        {
            if (item is SurfacedVariable surfacedVariable)
            {
                switch (surfacedVariable.VariableType.ToLowerInvariant())
                {
                    case "margin":
                        return MarginTemplate;
                    case "currency":
                        return CurrencyTemplate;
                    case "percentage":
                        return PercentageTemplate;
                    case "number": return NumberTemplate;
                    default: 
                        return NumberTemplate;
                }
            }

            return null;
        }
    }
}
