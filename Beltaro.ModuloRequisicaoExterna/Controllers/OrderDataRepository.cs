using System.Collections.Generic;
using Beltaro.ModuloRequisicaoExterna.Model;
using Beltaro.ModuloRequisicaoExterna.Util;
using static Beltaro.ModuloRequisicaoExterna.Queries.Data;

namespace Beltaro.ModuloRequisicaoExterna.Controllers
{
    public class OrderDataRepository
    {
        public BaseModel BaseModel { get; set; }

        /// <summary>
        /// Carrega do banco da loja o pedido, seus itens e as próximas sequências de pré-venda/DAV e de RE.
        /// </summary>
        public OrderDataRepository(Connection connection, Parameters parameters)
        {
            BaseModel = new BaseModel { productsOrder = new List<ProductOrder>(), sequences = new Sequences() };
            var sql = new Sqlutil(connection.getConn());
            var chave = new List<ParamDb>
            {
                new ParamDb { param = "@codigoFilial", value = parameters.CodigoFilial },
                new ParamDb { param = "@pedido", value = parameters.NumPedido }
            };

            using (var dr = sql.ExecuteReader(ConsultaPedido(), chave))
                BaseModel.order = dr.Read() ? new Order(dr) : new Order();

            using (var dr = sql.ExecuteReader(GetProductOrder(), chave))
                while (dr.Read())
                    BaseModel.productsOrder.Add(new ProductOrder(dr));

            var sequencia = BaseModel.order.LxTipoPreVenda == 2 ? "SEQUENCIA_DAV" : "SEQUENCIA_PRE_VENDA";
            using (var dr = sql.ExecuteReader(GetNextPreSale(sequencia), new List<ParamDb>
                {
                    new ParamDb { param = "@codigoFilial", value = parameters.CodigoFilial },
                    new ParamDb { param = "@lxTipoPreVenda", value = BaseModel.order.LxTipoPreVenda }
                }))
                if (dr.Read())
                    BaseModel.sequences.NumPreSaleDav = dr.GetString(dr.GetOrdinal("NEW_SEQUENCE"));

            using (var dr = sql.ExecuteReader(GetNextCre(), new List<ParamDb> { new ParamDb { param = "@codigoFilial", value = parameters.CodigoFilial } }))
                if (dr.Read())
                    BaseModel.sequences.NumCre = dr.GetInt32(dr.GetOrdinal("LAST_REQUEST"));
        }
    }
}
