using System;
using Newtonsoft.Json.Linq;

namespace TellaRel.Service
{
    /// <summary>
    /// Reads what the backend needs from a Unity IAP receipt: {"Store","TransactionID","Payload"}, where Google Play's
    /// payload is {"json": "&lt;purchase data&gt;", "signature"} and the App Store's payload is the base64 receipt.
    /// </summary>
    public static class ReceiptUtility
    {
        public class AndroidPayloadInformations
        {
            public string packageName;
            public string purchaseToken;
        }

        public class IOSPayloadInformations
        {
            public string Payload;
        }

        public static AndroidPayloadInformations GetAndroidPayloadInformations(string receipt)
        {
            var payload = JObject.Parse(GetPayload(receipt));
            var purchaseData = JObject.Parse(payload.Value<string>("json")
                                             ?? throw new ArgumentException("The Google Play receipt has no purchase data."));
            return new AndroidPayloadInformations
            {
                packageName = purchaseData.Value<string>("packageName"),
                purchaseToken = purchaseData.Value<string>("purchaseToken")
            };
        }

        public static IOSPayloadInformations GetIOSPayloadInformations(string receipt)
        {
            return new IOSPayloadInformations
            {
                Payload = GetPayload(receipt)
            };
        }

        private static string GetPayload(string receipt)
        {
            return JObject.Parse(receipt).Value<string>("Payload")
                   ?? throw new ArgumentException("The receipt has no payload.");
        }
    }
}
