/*
 * Contract for putting a menu item's beer on, or taking it off, a bar's list by bar id.
 */
using ZalroDex.Common.Models;

namespace ZalroDex.Services.ServiceInterfaces
{
    public interface ITaplisterService
    {
        void PutBeerOn(int barId, MenuItemProductDetail menuItemProductDetail);
        void TakeBeerOff(int barId, MenuItemProductDetail menuItemProductDetail);
    }
}
