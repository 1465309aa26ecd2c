/*
 * Wraps Dapper's query so that every string property of the mapped rows comes back trimmed. Query
 * reads all rows into a list, then TrimStrings visits each public string property that can be read
 * and written and rewrites its value on every row through reflection. A null value stays null
 * because SafeTrim passes it through.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Dapper;

namespace Beltaro.Processar.Notas.Dados.DTO
{
    public static class DapperExtensions
    {
        public static IEnumerable<T> Query<T>(this IDbConnection cnn, string sql, object param = null, IDbTransaction transaction = null, bool buffered = true, int? commandTimeout = null, CommandType? commandType = null)
        {
            // ToList reads every row even when buffered is false, because the trimming pass walks
            // the same list once for each property.
            var data = SqlMapper.Query<T>(cnn, sql, param, transaction, buffered, commandTimeout, commandType).ToList();
            return TrimStrings(data);
        }

        private static IEnumerable<T> TrimStrings<T>(IList<T> objects)
        {
            var properties = typeof (T).GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(x => x.PropertyType == typeof (string) && x.CanRead && x.CanWrite);
            foreach (var property in properties)
            {
                foreach (var obj in objects)
                {
                    var value = ((string)property.GetValue(obj)).SafeTrim();
                    property.SetValue(obj, value);
                }
            }
            return objects;
        }

        private static string SafeTrim(this string source)
        {
            return source?.Trim();
        }
    }
}
