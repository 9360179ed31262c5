/*
 * Creates the website page template list window from its markup alone.
 */
using System.Windows;

namespace ZalroDex.Operation.Views;

public partial class WebsitePageTemplateListWindow
{
    public WebsitePageTemplateListWindow()
    {
        InitializeComponent();
    }
}
