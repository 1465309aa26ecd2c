using Beltaro.ModuloRequisicaoExterna.Model;
using Beltaro.ModuloRequisicaoExterna.Util;
using System;
using System.Collections.Generic;
using static Beltaro.ModuloRequisicaoExterna.Queries.Data;


namespace Beltaro.ModuloRequisicaoExterna.Controllers
{
    public class LjReRepository
    {
        Sqlutil sql;
        private ContextoRequisicao context { get; set; }
        List<ParamDb> _params = new List<ParamDb>();

        public LjReRepository(ContextoRequisicao ctx)
        {
            this.context = ctx;
            this.sql = new Sqlutil(context.connection.getConn());
        }

        public Result InsertDataLjRe()
        {
            var result = new Result
            {
                Resultado = true,
                Mensagem = ""
            };
            try
            {
                string q = InsertLojaRe();
                _params = new List<ParamDb>()
                {
                    new ParamDb
                    {
                        param = "@codigoFilial",
                        value = context.ljRe.CODIGO_FILIAL
                    },
                    new ParamDb
                    {
                        param = "@DataHora",
                        value = context.ljRe.DATA_HORA_RE
                    },
                    new ParamDb
                    {
                        param = "@Cre",
                        value = context.ljRe.CRE
                    },
                    new ParamDb
                    {
                        param = "@Origem",
                        value = context.ljRe.ORIGEM
                    },
                    new ParamDb
                    {
                        param = "@ValorRe",
                        value = context.ljRe.ValorRE
                    },
                    new ParamDb
                    {
                        param = "@Situacao",
                        value = context.ljRe.SITUACAO
                    },
                    new ParamDb
                    {
                        param = "@Pedido",
                        value = context.ljRe.PEDIDO
                    },
                };
                sql.ExecuteScripts(q, _params);

            }
            catch (Exception ex)
            {
                Log.error(ex.Message);
                result.Resultado = false;
                result.Mensagem = "Erro ao inserir o registro de requisição externa na tabela LJ_RE.";
            }
            return result;
        }

        public void LjReDenied (string motivo)
        {
            try
            {
                var q = LojaReDenied();
                _params = new List<ParamDb>()
                {
                    new ParamDb
                    {
                        param = "@Situacao",
                        value = "D"
                    },
                    new ParamDb
                    {
                        param = "@MotivoDenegada",
                        value = motivo
                    },
                    new ParamDb
                    {
                        param = "@Pedido",
                        value = context.parameters.NumPedido
                    },
                    new ParamDb
                    {
                        param = "@CodigoFilial",
                        value = context.parameters.CodigoFilial
                    },
                    new ParamDb
                    {
                        param = "@DataHoraRe",
                        value = context.ljRe.DATA_HORA_RE
                    }
                };

                sql.ExecuteScripts(q, _params);
            }
            catch (Exception ex)
            {
                Log.error(ex.Message);
                throw new Exception(String.Format("Erro ao atualizar o status da tabela LJ_RE com a SITUACÃO 'D' e o motivo.\n\n{0}", ex.Message));
            }
        }

        public void LjReConfirm()
        {
            try
            {
                var q = LojaReConfirm();
                _params = new List<ParamDb>()
                {
                    new ParamDb
                    {
                        param = "@Situacao",
                        value = "A"
                    },
                    new ParamDb
                    {
                        param = "@Pedido",
                        value = context.parameters.NumPedido
                    },
                    new ParamDb
                    {
                        param = "@LxTipoPreVenda",
                        value = context.orderDataRepository.BaseModel.order.LxTipoPreVenda
                    },
                    new ParamDb
                    {
                        param = "@SequenciaPreVenda",
                        value = context.orderDataRepository.BaseModel.sequences.NumPreSaleDav
                    },
                    new ParamDb
                    {
                        param = "@Cre",
                        value = context.orderDataRepository.BaseModel.sequences.NumCre
                    },
                    new ParamDb
                    {
                        param = "@CodigoFilial",
                        value = context.orderDataRepository.BaseModel.order.CodigoFilial
                    },
                    new ParamDb
                    {
                        param = "@DataHoraRe",
                        value = context.ljRe.DATA_HORA_RE
                    }
                };
                sql.ExecuteScripts(q, _params);
            }
            catch (Exception ex)
            {
                Log.error(ex.Message);
                throw new Exception(String.Format("Erro ao atualizar o status da tabela LJ_RE com a SITUACÃO 'D' e o motivo.\n\n{0}", ex.Message));
            }
        }

        public Result UpdateDataLjRe()
        {
            return new Result
            {
                Resultado = true,
                Mensagem = ""
            };
        }
    }
}
