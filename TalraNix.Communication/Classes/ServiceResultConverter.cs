/*
 * Reads a response into a ServiceResult<string> when the target type is ServiceResult<object>. It
 * copies the outcome and message, and keeps the data as token text for a later typed parse. On a
 * non-success result it reads the embedded error once to learn its kind, then again as a
 * ServiceExceptionJson. Writing falls to the serializer's default handling.
 */
using System;
using TalraNix.Communication.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalraNix.Communication.Classes
{
    public class ServiceResultConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(ServiceResult<object>));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jobject = JObject.Load(reader);

            ServiceResult<string> serviceResult = new ServiceResult<string>();

            // The ServiceResultType key must be present; a missing key gives a null token, and
            // this call throws.
            serviceResult.ServiceResultType = jobject["ServiceResultType"].ToObject<ServiceResultType>(serializer);

            serviceResult.ServiceResultMessage = (string)jobject["ServiceResultMessage"];

            // If the data is absent, ServiceResultData stays null; an object or array token
            // becomes its JSON text.
            if (jobject["ServiceResultData"] != null)
                serviceResult.ServiceResultData = jobject["ServiceResultData"].ToString();

            if (serviceResult.ServiceResultType != ServiceResultType.Success)
            {
                var jsonServiceException = jobject["ServiceException"];
                if (jsonServiceException != null)
                {
                    // Read as ServiceException only to check ServiceExceptionType; a kind outside
                    // the listed cases leaves ServiceException null.
                    var serviceException = jsonServiceException.ToObject<ServiceException>(serializer);
                    if (serviceException != null)
                    {
                        switch (serviceException.ServiceExceptionType)
                        {
                            case ServiceExceptionType.Standard:
                                serviceResult.ServiceException = jsonServiceException.ToObject<ServiceExceptionJson>(serializer);
                                break;

                            case ServiceExceptionType.Business:
                            case ServiceExceptionType.Validation:
                                serviceResult.ServiceException = jsonServiceException.ToObject<ServiceExceptionJson>(serializer);
                                break;
                        }
                    }

                }

            }

            return serviceResult;
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
        }
    }
}
