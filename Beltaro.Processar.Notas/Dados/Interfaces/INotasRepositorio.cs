/*
 * Declares the note repository on top of the generic CRUD contract. It fetches pending notes and
 * records each SEFAZ outcome. Authorization, cancellation and inutilization updates take the raw
 * return object, while rejection updates take only the note.
 */
using System.Collections.Generic;
using Beltaro.Processar.Notas.Dados.DTO;
using Beltaro.Processar.Notas.Dados.Repositorio;

namespace Beltaro.Processar.Notas.Dados.Interfaces
{
    public interface INotasRepositorio : IRepositorioBase<NotaDTO>
    {
        List<NotaDTO> ObterNotasPendentes();
        bool AtualizarStatusAutorizacao(NotaDTO notaDto, object objRetorno);
        bool AtualizarStatusCancelamento(NotaDTO notaDto, object objRetorno);
        bool AtualizarStatusInutilizacao(NotaDTO notaDto, object objRetorno);
        bool AtualizarStatusRejeicao(NotaDTO notaDto);
        bool AtualizarStatusRejeicaoCanc(NotaDTO notaDto);
        bool AtualizarStatusRejeicaoInut(NotaDTO notaDto);
    }
}
