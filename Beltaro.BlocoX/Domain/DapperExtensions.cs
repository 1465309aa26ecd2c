/*
 * Runs a Dapper query, then trims leading and trailing whitespace from every public readable and
 * writable string property of each returned object. Values from fixed-width CHAR columns therefore
 * arrive without padding.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Dapper;

namespace Beltaro.Inventory.Core.Domain
{
    public static class DapperExtensions
    {
        public static IEnumerable<T> Query<T>(this IDbConnection cnn, string sql, object param = null, IDbTransaction transaction = null, bool buffered = true, int? commandTimeout = null, CommandType? commandType = null)
        {
            // ToList materializes every row even when buffered is false, because the trimming pass
            // walks the whole list.
            IList<T> retorno = SqlMapper.Query<T>(cnn, sql, param, transaction, buffered, commandTimeout, commandType).ToList();
            return TrimStrings<T>(retorno);
        }

        private static IEnumerable<T> TrimStrings<T>(IList<T> objects)
        {
            // Properties are looked up once per type, not per row.
            foreach (PropertyInfo p in typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(x => x.PropertyType == typeof(string) && x.CanRead && x.CanWrite)
                )
            {
                foreach (T d in objects)
                {
                    // Null values stay null through SafeTrim.
                    var pv = SafeTrim((string)p.GetValue(d));
                    p.SetValue(d, pv);
                }
            }
            return objects;
        }

        private static string SafeTrim(this string source)
        {
            if (source == null) return null;
            return source.Trim();
        }

    }
}
