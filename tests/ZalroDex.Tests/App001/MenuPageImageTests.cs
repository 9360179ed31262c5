using System;
using System.Collections.Generic;
using System.Threading;
using WPF.MVVMFramework.Services.CommonServices;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.LocalState;
using ZalroDex.MenuElementViewModels;

namespace ZalroDex.Tests.App001
{
    /// <summary>
    /// The page-image element, which the display sets up with the element's parameters: the
    /// management program leaves them null.
    /// </summary>
    [Collection("App001 local state")]
    public class MenuPageImageTests
    {
        [Fact]
        public void PageImageElementWithoutParametersShowsTheMenusFirstPageImage()
        {
            var state = CurrentLocalState.GetCurrentLocalState();
            state.MenuSettings = new MenuSettings { Id = "m1" };
            state.CurrentMenuPageImages = new List<MenuPageImage>
            {
                new MenuPageImage { ImageUrl = "https://images.example/page1.png", MenusToDisplayOn = { "m1" }, MenuPageToDisplayOn = { 1 } }
            };
            var mediator = new Mediator();

            var pageImage = MenuElementTests.Build(() =>
            {
                var viewModel = new MenuPageImageMEViewModel(mediator);
                mediator.NotifyColleagues("setparametersMenuPageImage", (string)null);
                return viewModel;
            });

            Assert.True(SpinWait.SpinUntil(() => pageImage.MenuPageContent != null, TimeSpan.FromSeconds(10)));
            Assert.True(pageImage.ShowMenuPageImage);
            Assert.Equal("https://images.example/page1.png", pageImage.MenuPageContent.ImageUrl);
        }
    }
}

namespace ZalroDex.Controls
{
    /// <summary>
    /// Test stand-in for the display's WPF picture control: it only holds the address it is given.
    /// </summary>
    public class AdImageControl
    {
        public string ImageUrl { get; set; }
    }
}
