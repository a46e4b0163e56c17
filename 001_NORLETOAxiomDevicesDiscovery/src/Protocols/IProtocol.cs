using System.Collections.Generic;

namespace NORLETO.Axiom.Devices.Discovery.Protocols
{
    /// <summary>
    /// One implementation per device type reads fields from a 512-byte discovery reply and builds
    /// the command buffer sent back to that device type.
    /// </summary>
    public interface IProtocol 
    {
        byte[] GetCommandResponseBuffer();
        byte[] GetDeviceResponseBuffer(byte[] arr);
        /// <summary>
        /// The offset argument is chosen by the caller; IPDevice always passes 4.
        /// </summary>
        byte[] GetResponseCode(byte[] arr, int offset);
        string GetDeviceName(byte[] arr);
        string GetLocation(byte[] arr);
        string GetModelName(byte[] arr);
        string GetIpAddress(byte[] arr);
        int GetIntFromIPAddress(byte[] arr);
        string GetSubnetMask(byte[] arr);
        int GetIntSubnetMask(byte[] arr);
        string GetGateway(byte[] arr);
        int GetIntGateway(byte[] arr);
        string GetMacAddress(byte[] arr);
        int GetIntMacAddress(byte[] arr);
        byte[] GetMacBytes(byte[] arr);
        string GetManagementIP(byte[] arr);
        int GetIntManagement(byte[] arr);
        string GetPassword(byte[] arr);
        int GetHostPort(byte[] arr);
        int GetLifBaudrate(byte[] arr);
        int GetLifPort(byte[] arr);
        byte[] GetApplicationBytes(byte[] arr);
        bool GetSecureMode(byte[] arr);
        /// <summary>
        /// Each inner list is turned into one element of IPDevice.ApplicationsList.
        /// </summary>
        List<List<string>> GetRs485Apps(byte[] arr);
        byte[] GenerateCommandData(IPDevice dev);
    }
}

namespace NORLETO.Axiom.Devices.Discovery
{
    /// <summary>
    /// The numeric order matters: IsSmarterThan compares these values, so a new type must be
    /// numbered above the ones it outranks.
    /// </summary>
    public enum eDeviceType 
    {
        Chiyu = 0,Norleto=1,Norleto2=2,Norleto3=3
    }
    public enum CommandParameterNames 
    {
        Header=0,
        Command,
        MacAddress,
        IP,
        Subnet,
        Gateway,
        Location,
        LifBaudrate,
        LifPort,
        Applications,
        HostPort,
        CurrentPw,
        NewPw
    }

}
