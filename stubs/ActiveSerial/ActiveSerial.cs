/*
 * Stand-in for the maker's licence server client ActiveSerial, which is not served and whose
 * server is not here. It always refuses: the program is never active, the SMS and the online
 * activation are refused as the server would refuse them, no activation code is ever set, and
 * nothing is stored. Only setSerials does real work, deriving a hardware code from the serial and
 * this machine. It has only the members CalsaTia calls.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace ActiveSerial
{
    public class Cls_ReturnCheckActive
    {
        public HttpStatusCode ResultCode { get; set; }
        public string Message_FA { get; set; }
        public ReturnTheResult @return { get; set; }
    }

    public class ReturnTheResult
    {
        public int CodeResult { get; set; }
        public string MessageResult { get; set; }
        public HeaderSerialResult headerSerialResult { get; set; }
        public BodySerialResult bodySerialResult { get; set; }
        public CustomerResult customerResult { get; set; }
    }

    public class HeaderSerialResult
    {
        public bool IsSupport { get; set; }
        public bool IsUpdate { get; set; }
        public string Serial { get; set; }
        public string ExpireDate { get; set; }
        public string VersionName { get; set; }
        public int PersonalCount { get; set; }
        public int UserCount { get; set; }
        public int WorkingGroupCount { get; set; }
        public int AndroidCount { get; set; }
        public int AndroidCountRegister { get; set; }
        public int ClientCount { get; set; }
        public int ClientCountRegister { get; set; }
        public string description { get; set; }
    }

    public class BodySerialResult
    {
        public string SiteSerial { get; set; }
    }

    public class CustomerResult
    {
        public string CustomerName { get; set; }
        public string Mobile { get; set; }
        public string Tell { get; set; }
        public string Address { get; set; }
        public int CustomerID { get; set; }
    }

    public class Active
    {
        const string NoServer = "ارتباط با سرور فعال سازی برقرار نشد.";

        /// <summary>
        /// The code an SMS would carry. None is ever sent, so it is a secret that no digits typed
        /// into the code box can match.
        /// </summary>
        public string ActiveCode { get; } = Guid.NewGuid().ToString();

        public Cls_ReturnCheckActive ChkActiveProgram(string softCode)
        {
            return new Cls_ReturnCheckActive
            {
                ResultCode = HttpStatusCode.Unauthorized,
                Message_FA = "برنامه فعال سازی نشده است",
                @return = new ReturnTheResult()
            };
        }

        public Task<MehrPublic.Response<bool>> GetActivationCodeSmSAsync(string serial, string mobile)
        {
            return Task.FromResult(new MehrPublic.Response<bool> { IsSuccess = false, Message = NoServer });
        }

        public Task<ReturnTheResult> ActiveSerialAsync(string physicalCode, string name, string tell, string mobile, string address, string softCode)
        {
            return Task.FromResult(new ReturnTheResult { CodeResult = 100, MessageResult = NoServer });
        }

        public Task<ReturnTheResult> ActiveSerialUpdateAsync(string serial, string siteSerial, bool update, string softCode)
        {
            return Task.FromResult(new ReturnTheResult { CodeResult = 100, MessageResult = NoServer });
        }

        /// <summary>
        /// Stores nothing.
        /// </summary>
        public bool EncryptAndSerialize(ReturnTheResult result)
        {
            return false;
        }

        /// <summary>
        /// The hardware code of this machine for a serial: a hash of the serial with the machine's
        /// name, user, processor count and operating system, as five groups of five characters.
        /// </summary>
        public string setSerials(string serial)
        {
            var machine = string.Join("|", serial, Environment.MachineName, Environment.UserName, Environment.ProcessorCount, Environment.OSVersion);
            var hex = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(machine)));
            return string.Join("-", hex.Substring(0, 5), hex.Substring(5, 5), hex.Substring(10, 5), hex.Substring(15, 5), hex.Substring(20, 5));
        }
    }
}
