/*
 * Defines the abstract protocol base that IPDevice uses to read discovery replies and build
 * commands, plus the device-type and command-parameter enums. IPDevice picks one concrete protocol
 * per eDeviceType value and calls its getters in sequence on the same buffer. GenerateCommandData
 * works the other way, turning an IPDevice's properties into bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORLETO.Axiom.Devices.Discovery.Protocols
{
    /// <summary>
    /// One implementation per device type reads fields from a 512-byte discovery reply and builds
    /// the command buffer sent back to that device type. The virtual members read fields that only
    /// newer device types carry; a device without the field reads as zero, empty or false.
    /// </summary>
    public abstract class IProtocol 
    {
        public abstract byte[] GetCommandResponseBuffer();
        public abstract byte[] GetDeviceResponseBuffer(byte[] arr);
        /// <summary>
        /// IPDevice passes an offset of 4 here.
        /// </summary>
        public abstract byte[] GetResponseCode(byte[] arr, int offset);
        public abstract string GetDeviceName(byte[] arr);
        public abstract string GetLocation(byte[] arr);
        public abstract string GetModelName(byte[] arr);
        public abstract string GetIpAddress(byte[] arr);
        public abstract int GetIntFromIPAddress(byte[] arr);
        public abstract string GetSubnetMask(byte[] arr);
        public abstract int GetIntSubnetMask(byte[] arr);
        public abstract string GetGateway(byte[] arr);
        public abstract int GetIntGateway(byte[] arr);
        public abstract string GetMacAddress(byte[] arr);
        public abstract int GetIntMacAddress(byte[] arr);
        public abstract byte[] GetMacBytes(byte[] arr);
        public abstract string GetManagementIP(byte[] arr);
        public abstract int GetIntManagement(byte[] arr);
        public abstract string GetPassword(byte[] arr);
        public abstract int GetHostPort(byte[] arr);
        public abstract int GetLifBaudrate(byte[] arr);
        public abstract int GetLifPort(byte[] arr);
        public abstract byte[] GetApplicationBytes(byte[] arr);
        public abstract bool GetSecureMode(byte[] arr);
        /// <summary>
        /// IPDevice turns the outer list into an array and keeps each inner list as is.
        /// </summary>
        public abstract List<List<string>> GetRs485Apps(byte[] arr);
        /// <summary>
        /// Works opposite to the getters: builds the outgoing command bytes from the device's
        /// properties. IPDevice calls it through its own GenerateCommandData.
        /// </summary>
        public abstract byte[] GenerateCommandData(IPDevice dev);

        /// <summary>
        /// By default nothing is decrypted and the same buffer comes back, so a protocol without
        /// encryption need not override it.
        /// </summary>
        public virtual byte[] Decrypt(byte[] buffer) { return buffer; }
        /// <summary>
        /// The defaults are zero, false, empty strings or zero-filled arrays of 4, 32 or 16 bytes.
        /// Callers therefore get values of a fixed size without checking the device type first.
        /// </summary>
        internal virtual byte GetAesState(byte[] arr) { return 0; }
        internal virtual byte[] GetDnsIp(byte[] arr) { return new byte[4]; }
        internal virtual bool GetDHCP(byte[] arr) { return false; }
        internal virtual bool GetDNS(byte[] arr) { return false; }
        internal virtual bool GetENET(byte[] arr) { return false; }
        internal virtual byte[] GetDnsUpdate(byte[] arr) { return new byte[32]; }
        internal virtual string GetCustomerKey(byte[] arr) { return ""; }
        internal virtual byte GetIsAliveState(byte[] arr) { return 0; }
        internal virtual int GetIsAlivePort(byte[] arr) { return 0; }
        internal virtual byte[] GetIsAliveIp(byte[] arr) { return new byte[4]; }
        internal virtual byte GetIsAliveMode(byte[] arr) { return 0; }
        internal virtual string GetIsAliveDomain(byte[] arr) { return ""; }
        internal virtual bool GetTwoDoorAccessControl(byte[] arr) { return false; }
        internal virtual byte[] GetRSIConfig(byte[] arr) { return new byte[16]; }
        internal virtual byte GetNumOfRSIHubs(byte[] arr) { return 0; }

        /// <summary>
        /// The newest device type this library reads and commands, taken from eDeviceType.
        /// </summary>
        public static string FirmwareVersion()
        {
            // Takes the highest numeric value, currently 7. No alias shares that value, so the
            // name returned is unambiguously "Norleto7".
            return Enum.GetValues(typeof(eDeviceType)).Cast<eDeviceType>().Max().ToString();
        }
    }
}

namespace NORLETO.Axiom.Devices.Discovery
{
    public enum eDeviceType 
    {
        /// <summary>
        /// These numbers set the order used by IPDevice.IsSmarterThan. The aliases on the next line
        /// share values with Chiyu, Norleto2 and Norleto3, so they compare and cast as those types,
        /// and ToString on a shared value may give either name.
        /// </summary>
        Chiyu = 0,Norleto=1,Norleto2=2,Norleto3=3,Norleto4=4,Norleto5=5,Norleto6=6,Norleto7=7,
        Others = Chiyu, Norleto2System = Norleto2, Norleto3System = Norleto3
    }
    public enum CommandParameterNames 
    {
        /// <summary>
        /// Members take consecutive values from 0, so NewPw is 12; inserting or reordering a member
        /// shifts every later value.
        /// </summary>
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
