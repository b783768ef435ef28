/*
 * Common envelope types for mobile requests and responses. RequestInfo carries caller context and
 * a payload, ResponseInfo pairs an HTTP status with data or an error message, and
 * ResponseException raises a failure together with the status code to report.
 */
using System;
using System.Net;

namespace SELMELIN.POCOs.Mobile.Data {
    public class RequestInfo {

        public int? user_id { get; set; }
        public int? company_id { get; set; }
        public int? team_id { get; set; }
        /// <summary>
        /// language falls back to "gr" by default and also when set to null, so readers never get
        /// null.
        /// </summary>
        public string language {
            get {
                return _language ?? "gr";
            }
            set {
                _language = value;
            }
        }
        public object data { get; set; }

        private string _language = "gr";
    }

    public class ResponseException : Exception {
        public System.Net.HttpStatusCode code { get; private set; }

        /// <summary>
        /// Without a message, the exception carries an empty string and no inner exception.
        /// </summary>
        public ResponseException(System.Net.HttpStatusCode code) : this(code, "", null) {}
        public ResponseException(System.Net.HttpStatusCode code, string message) : this(code, message, null) {}
        public ResponseException(System.Net.HttpStatusCode code, string message, Exception exception) : base(message, exception) {
            this.code = code;
        }
    }

    public class ResponseInfo {
        HttpStatusCode _status;
        object _data;
        string _error;

        public HttpStatusCode status {
            get {
                return this._status;
            }
        }

        public object data {
            get {
                return this._data;
            }
        }

        public string error {
            get {
                return this._error;
            }
        }

        public ResponseInfo(object obj) : this(HttpStatusCode.OK, obj, null) {}

        public ResponseInfo(HttpStatusCode code) : this(code, null, null) { }

        public ResponseInfo(HttpStatusCode status, string error) : this(status, null, error) { }

        /// <summary>
        /// Only the exception's Message is kept. error must not be null, because its Message is
        /// read.
        /// </summary>
        public ResponseInfo(HttpStatusCode status, Exception error) : this(status, null, error.Message) { }

        public ResponseInfo(HttpStatusCode status, object obj, string error) {
            this._status = status;
            // Null data is replaced with an empty string, so data is never null; for example, new
            // ResponseInfo(HttpStatusCode.NotFound) has data "" and error null.
            this._data = obj ?? "";
            this._error = error;
        }
    }
}
