/*
 * Base for JSON response models. It carries the server error code string, read from the "ErrCode"
 * JSON property, and a Status value. Two static helpers turn a server code into a localized
 * message from AppResources. The string overload parses the code into an Error value and hands it
 * to the enum overload, which picks the matching resource string. Any code that matches no named
 * value ends at the ERRGENERICO message.
 */
using System;

using Newtonsoft.Json;

namespace GallaLor.Models
{
    /// <summary>
    /// Reusable type for building aditional Response models
    /// </summary>
    public abstract class BaseResponseModel
    {
        #region Enums

        /// <summary>
        /// Names match the server codes exactly. Adding a code needs a case in both ErrorMessage
        /// switches and a matching AppResources entry.
        /// </summary>
        public enum Error
        {
            ERR001,
            ERR002,
            ERR003,
            ERR004,
            ERR005,
            ERR006,
            ERR007,
            ERR008,
            ERR009,
            ERR010,
            ERRGENERICO
        }

        /// <summary>
        /// Matching is exact and case-sensitive, and a null key falls to the default branch. For
        /// example, "ERR004" becomes Error.ERR004 and then AppResources.ERR004, while "err004" or
        /// "ERR011" becomes ERRGENERICO. The serviceId argument is passed on unchanged.
        /// </summary>
        public static string ErrorMessage(string key, string serviceId = null)
        {
            Error error;        
            switch (key)
            {
                case "ERR001":
                    error = Error.ERR001;
                    break;
                case "ERR002":
                    error = Error.ERR002;
                    break;
                case "ERR003":
                    error = Error.ERR003;
                    break;
                case "ERR004":
                    error = Error.ERR004;
                    break;
                case "ERR005":
                    error = Error.ERR005;
                    break;
                case "ERR006":
                    error = Error.ERR006;
                    break;
                case "ERR007":
                    error = Error.ERR007;
                    break;
                case "ERR008":
                    error = Error.ERR008;
                    break;
                case "ERR009":
                    error = Error.ERR009;
                    break;
                case "ERR010":
                    error = Error.ERR010;
                    break;
                default:
                    error = Error.ERRGENERICO;
                    break;
            }

            return ErrorMessage(error, serviceId);
        }

        public static string ErrorMessage(Error key, string serviceId = null)
        {            
            // Starting from the generic message means every path returns a resource string even
            // before the switch assigns one.
            string result = GallaLor.Resx.AppResources.ERRGENERICO;
            switch (key)
            {
                case Error.ERR001:
                    result = GallaLor.Resx.AppResources.ERR001;
                    break;
                case Error.ERR002:
                    result = GallaLor.Resx.AppResources.ERR002;
                    break;
                case Error.ERR003:
                    result = GallaLor.Resx.AppResources.ERR003;
                    break;
                case Error.ERR004:
                    result = GallaLor.Resx.AppResources.ERR004;
                    break;
                case Error.ERR005:
                    result = GallaLor.Resx.AppResources.ERR005;
                    break;
                case Error.ERR006:
                    result = GallaLor.Resx.AppResources.ERR006;
                    break;
                case Error.ERR007:
                    result = GallaLor.Resx.AppResources.ERR007;
                    break;
                case Error.ERR008:
                    result = GallaLor.Resx.AppResources.ERR008;
                    break;
                case Error.ERR009:
                    result = GallaLor.Resx.AppResources.ERR009;
                    break;
                case Error.ERR010:
                    result = GallaLor.Resx.AppResources.ERR010;
                    break;
                // Handles Error.ERRGENERICO itself and any integer cast to Error outside the named
                // values.
                default:
                    result = GallaLor.Resx.AppResources.ERRGENERICO;
                    break;
            }
            return result;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Server side error code
        /// </summary>
	    [JsonProperty("ErrCode")]
        public string ErrCode { get; set; }

        /// <summary>
        /// With no JsonProperty attribute, Json.NET matches this property by its name. If the JSON
        /// has no value, it stays at StatusCode.OK, the enum's zero value.
        /// </summary>
        public StatusCode Status { get; set; }
        #endregion

        #region Enum

        /// <summary>
        /// Declaration order sets the numeric values: OK is 0 through NO_DATA at 4. Reordering
        /// changes how numeric JSON values map.
        /// </summary>
        public enum StatusCode
        {
            OK,
            UNAUTHORIZED,
            UNMANAGED,
            INTERNAL_ERROR,
            NO_DATA
        }
        #endregion Enum
    }
}
