/*
 * Generic wrapper for API replies; the data contract maps the lowercase keys "data" and "count"
 * onto Data and Count.
 */
using System.Runtime.Serialization;

namespace ZenviNix.Core.Utils
{
    [DataContract]
    public class ZenviNixApiResult<T>
    {
        [DataMember(Name = "data")]
        public T Data { get; set; }
        [DataMember(Name = "count")]
        public int Count { get; set; }
    }
}
