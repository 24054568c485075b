/*
 * JSON-over-HTTP contract: each call returns the response body deserialized into TResult.
 */
using System.Threading.Tasks;

namespace Drabelor.HybridizerExtension.Professional.Models
{
    public interface IWebRequestExecutor
    {
        Task<TResult> PostAsync<TResult, TData>(string url, TData data);
        Task<TResult> GetAsync<TResult>(string url);
    }
}
