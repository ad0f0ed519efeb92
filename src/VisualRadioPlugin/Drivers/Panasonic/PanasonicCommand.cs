/*
 * Represents one camera HTTP command. The constructor turns a request prefix and an optional value
 * into a request path. GetResponseValue then checks the camera's reply for error codes and strips
 * the expected response prefix. Prefixes starting with '#' go to the aw_ptz endpoint with the
 * prefix URL-encoded, and all others go to aw_cam. Camera-information commands skip the prefix
 * checks, use a fixed page and return the reply unchanged.
 */
using System;
using System.Web;
using CommonUtils.Exceptions;

namespace VisualRadioPlugin.Drivers.Panasonic
{
    public class PanasonicCommand
    {
        public string RequestUri { get; }

        private readonly string _responsePrefix;
        private readonly PanasonicCommandType _commandType;

        private readonly string _requestValue;

        public PanasonicCommand(PanasonicCommandType command_type, string request_prefix, string request_value, string response_prefix)
        {
            _responsePrefix = response_prefix;
            _commandType = command_type;

            // A null value becomes empty, so a query carries only its prefix; the same text is
            // echoed in the ER3 error message.
            _requestValue = request_value ?? string.Empty;

            // Must run after both fields above are assigned, because BuildRequestUri reads
            // _commandType and _responsePrefix.
            RequestUri = BuildRequestUri(request_prefix);
        }

        public string GetResponseValue(string response)
        {
            // Error replies are checked before any prefix handling, so they raise
            // BusinessException for every command type, camera information included.
            if (response.StartsWith("ER1"))
            {
                throw new BusinessException("ER1 (unsupported command)");
            }

            if (response.StartsWith("ER2"))
            {
                throw new BusinessException("ER2 (busy status)");
            }

            if (response.StartsWith("ER3"))
            {
                throw new BusinessException("ER3 (outside acceptable range): " + _requestValue);
            }

            if (_commandType == PanasonicCommandType.CameraInformation)
                return response;

            // The response prefix is assumed, not compared; for example, prefix "aPC" and reply
            // "aPC80008000" give "80008000". A reply shorter than the prefix makes Substring
            // throw.
            return response.Substring(_responsePrefix.Length, response.Length - _responsePrefix.Length);
        }

        private string BuildRequestUri(string request_prefix)
        {
            if (_commandType == PanasonicCommandType.CameraInformation)
            {
                return "/live/camdata.html";
            }

            // Whitespace-only prefixes count as missing, just like null or empty ones.
            if (string.IsNullOrWhiteSpace(request_prefix))
                throw new ArgumentNullException(nameof(request_prefix));
            if (string.IsNullOrWhiteSpace(_responsePrefix))
                throw new ArgumentNullException(nameof(_responsePrefix));

            // The pairing rule is that a '#' request prefix needs a response prefix without a
            // trailing colon, and any other request prefix needs one with it. For example,
            // "#APC"/"aPC" and "QSH"/"OSH:" both pass.
            if (request_prefix.StartsWith("#"))
            {
                if (_responsePrefix.EndsWith(":"))
                {
                    throw new ArgumentException("If request_prefix.StartsWith '#' response_prefix doesn't end with ':'");
                }

                // UrlEncode turns '#' into %23, but the value is appended unencoded; "#O" with
                // value "1" gives /cgi-bin/aw_ptz?cmd=%23O1&res=1.
                return "/cgi-bin/aw_ptz?cmd=" + HttpUtility.UrlEncode(request_prefix) + _requestValue + "&res=1";
            }

            if (!_responsePrefix.EndsWith(":"))
            {
                throw new ArgumentException("If request_prefix doesn't start with '#' response_prefix ends with ':'");
            }

            // Neither prefix nor value is encoded here; "OSH:" with value "2" gives
            // /cgi-bin/aw_cam?cmd=OSH:2&res=1.
            return "/cgi-bin/aw_cam?cmd=" + request_prefix + _requestValue + "&res=1";
        }
    }
}
