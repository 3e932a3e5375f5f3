/*
 * Two integer register calculations, both keyed only by catalog number.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface ICalculateDeviceParameterRegisterService
{
    int CalculateDeviceAddressRegister(int catalogNumber);
    int CalculateDeviceIpAddressRegister(int catalogNumber);
}
