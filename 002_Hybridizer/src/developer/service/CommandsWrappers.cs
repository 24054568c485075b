/*
 * Holds the result of a license query: a library status code plus optional license details, and a
 * subclass that adds the HTTP status, either set alone or combined with a raw result whose fields
 * it copies.
 */
using Newtonsoft.Json;
using System;
using System.Management;
using System.Net;
using System.Net.Http;

namespace hybridizer.developer.service
{
    public class QueryLicenseRawResponse
    {
        public Hybridizer.Functions.Library.StatusCode Status { get; set; }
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
            // With no argument the HTTP status defaults to OK.
            HttpStatusCode = HttpStatusCode.OK;
        }

        public QueryLicenseResponse(HttpStatusCode statusCode)
        {
            HttpStatusCode = statusCode;
        }

        public QueryLicenseResponse(QueryLicenseRawResponse raw, HttpStatusCode httpStatusCode)
        {
            HttpStatusCode = httpStatusCode;
            if (raw.data != null)
            {
                // Builds a new Data object from the raw fields, so later changes to raw.data do
                // not reach this one; data stays null when raw has none.
                this.data = new Data() { License = raw.data.License, Name = raw.data.Name, ValidTo = raw.data.ValidTo };
            }
            Status = raw?.Status ?? default(Hybridizer.Functions.Library.StatusCode);
        }
    }
}
