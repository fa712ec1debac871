/*
 * Converts values between types through a table of converters keyed by the runtime source type and
 * the requested result type. Register and RegisterNull fill the table. RegisterInterface names
 * base types to try when the exact source type has no entry. TryMap looks up the pair, falls back
 * to those base types, and caches any match under the concrete type. RegisterBuiltin adds results
 * for null input and a few primitive conversions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Services
{
    public class DataMapper : IDataMapper
    {
        /// <summary>
        /// An entry whose source type is null holds the converter used when the input object itself
        /// is null.
        /// </summary>
        private readonly Dictionary<(Type, Type), Func<IDataMapper, object, object>> _converters = new();
        private readonly HashSet<Type> _interfaces = new();

        public void Register<TSource, TResult>(Func<IDataMapper, TSource, TResult> converter) =>
            _converters[(typeof(TSource), typeof(TResult))] = (mapper, source) => source is TSource value ? converter(mapper, value) : throw new NotSupportedException();

        public void RegisterNull<TResult>(Func<IDataMapper, TResult> converter) =>
            _converters[(null, typeof(TResult))] = (mapper, _) => converter(mapper);

        /** Using baseTypes is much more generalistic, but slower (searches the base types) */
        public void RegisterInterface<T>() => _interfaces.Add(typeof(T));

        public virtual bool TryMap<TResult>(object obj, out TResult result)
        {
            // A null obj gives a null Source, so the lookup finds the entries added by
            // RegisterNull.
            var key = (Source: obj?.GetType(), Result: typeof(TResult));
            if (_converters.TryGetValue(key, out var conv))
            {
                result = (TResult)conv(this, obj);
                return true;
            }
            if (key.Source is not null)
            {
                // Example: a parsed JSON scalar has a concrete runtime type derived from the
                // abstract JsonValue, so the exact lookup misses and the registered JsonValue
                // entry is found here.
                foreach (var baseType in _interfaces)
                {
                    if (baseType.IsAssignableFrom(key.Source))
                    {
                        if (_converters.TryGetValue((baseType, key.Result), out conv))
                        {
                            // Caching the converter under the concrete type turns later lookups
                            // into exact hits; the first base type in set iteration that has a
                            // converter wins.
                            _converters[key] = conv;
                            result = (TResult)conv(this, obj);
                            return true;
                        }
                    }
                }
            }
            result = default;
            return false;
        }

        #region Builtin converters

        public void RegisterBuiltin()
        {
            RegisterNull(m => false);
            // Only "true" in any casing maps to true, so "yes" or "1" map to false.
            Register<string,bool>(((m, it) => string.Equals(it, "true", StringComparison.OrdinalIgnoreCase)));
            Register<bool,bool>((_, it) => it);
            RegisterNull(m => 0);
            // Text that does not parse maps to 0 instead of failing the mapping.
            Register<string, int>(((m, it) => int.TryParse(it, out int result) ? result : 0));
            // The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
            Register<double, int>(((m, it) => (int)it));
            RegisterNull(m => 0.0F);
            Register<float, float>((_, it) => it);
            Register<double, float>(((m, it) => (float)it));
            RegisterNull(m => 0.0D);
            Register<double, double>((_, it) => it);
            RegisterNull(m => (string)null);
            Register<string, string>((_, it) => it);
            // Invariant culture keeps the dot separator, so 1.5 becomes "1.5" whatever the current
            // locale.
            Register<double, string>(((m, it) => it.ToString(CultureInfo.InvariantCulture)));
        }

        #endregion
    }

    public class DataMapperThrowable : DataMapper
    {
        /// <summary>
        /// Never returns false: either the base lookup succeeds or it throws with both type names,
        /// using "&lt;null&gt;" for null input.
        /// </summary>
        public override bool TryMap<TResult>(object obj, out TResult result)
        {
            if (base.TryMap(obj, out result)) return true;
            throw new Exception($"cannot convert '{obj?.GetType()?.Name ?? "<null>"}' -> '{typeof(TResult).Name}'");
        }
    }
}
