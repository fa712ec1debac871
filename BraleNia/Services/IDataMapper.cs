/*
 * Declares the single operation through which converters and callers map an object to a requested
 * type.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Utils;

namespace Services
{
    public interface IDataMapper
    {
        bool TryMap<TResult>(object obj, out TResult result);
    }
}
