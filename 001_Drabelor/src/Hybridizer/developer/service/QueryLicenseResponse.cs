/*
 * Models a license query reply: the raw form matches the JSON body, and the derived form adds the
 * HTTP status so a failure without a usable body can still be reported.
 */
using Hybridizer.Functions.Library;
using System;
using System.Net;

namespace hybridizer.developer.service
{
    public class QueryLicenseRawResponse
    {
        public StatusCode Status { get; set; }
        public Data data { get; set; }

        public class Data
        {
            public string License { get; set; }
            public string Name { get; set; }
            public DateTime ValidTo { get; set; }
        }
    }

    public class QueryLicenseResponse : QueryLicenseRawResponse
    {
        public HttpStatusCode HttpStatusCode { get; set; }

        public QueryLicenseResponse()
        {
            // The parameterless constructor assumes success, HTTP 200.
            HttpStatusCode = HttpStatusCode.OK;
        }

        public QueryLicenseResponse(HttpStatusCode statusCode)
        {
            HttpStatusCode = statusCode;
        }

        public QueryLicenseResponse(QueryLicenseRawResponse raw, HttpStatusCode httpStatusCode)
        {
            HttpStatusCode = httpStatusCode;
            // Copies data into a new object so the response shares nothing with raw; a null data
            // stays null.
            if(raw.data != null) data = new QueryLicenseRawResponse.Data()
            {
                License = raw.data.License,
                Name = raw.data.Name,
                ValidTo = raw.data.ValidTo
            };
            Status = (raw?.Status).Value;
        }
    }
}
