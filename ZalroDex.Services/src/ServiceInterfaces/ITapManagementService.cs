/*
 * Contract to power down, power up or refresh the device at an IP address.
 */
namespace ZalroDex.Services.ServiceInterfaces
{
    public interface ITapManagementService
    {
        void PowerDown(string ipAddress);
        void PowerUp(string ipAddress);
        void Refresh(string ipAddress);
    }
}
