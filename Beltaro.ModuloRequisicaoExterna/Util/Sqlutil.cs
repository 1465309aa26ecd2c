using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Beltaro.ModuloRequisicaoExterna.Util
{
    public class ParamDb
    {
        public string param { get; set; }
        public object value { get; set; }
    }

    public class Sqlutil
    {
        private readonly SqlConnection conn;

        public Sqlutil(SqlConnection conn)
        {
            this.conn = conn;
        }

        public int ExecuteScripts(string sql, List<ParamDb> parametros)
        {
            if (conn.State != ConnectionState.Open)
                conn.Open();
            using (var cmd = new SqlCommand(sql, conn))
            {
                foreach (var p in parametros)
                    cmd.Parameters.AddWithValue(p.param, p.value ?? DBNull.Value);
                return cmd.ExecuteNonQuery();
            }
        }

        public SqlDataReader ExecuteReader(string sql, List<ParamDb> parametros)
        {
            if (conn.State != ConnectionState.Open)
                conn.Open();
            var cmd = new SqlCommand(sql, conn);
            foreach (var p in parametros)
                cmd.Parameters.AddWithValue(p.param, p.value ?? DBNull.Value);
            return cmd.ExecuteReader();
        }
    }
}
