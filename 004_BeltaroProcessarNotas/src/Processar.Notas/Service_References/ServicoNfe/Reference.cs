namespace Beltaro.Processar.Notas.ServicoNfe {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.nfe-servico.example/nfe", ConfigurationName="ServicoNfe.ServicoConsultaSoap")]
    public interface ServicoConsultaSoap {

        [System.ServiceModel.OperationContractAttribute(Action="http://www.nfe-servico.example/nfe/Consulta", ReplyAction="*")]
        Beltaro.Processar.Notas.ServicoNfe.ConsultaResponse Consulta(Beltaro.Processar.Notas.ServicoNfe.ConsultaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.nfe-servico.example/nfe/Consulta", ReplyAction="*")]
        System.Threading.Tasks.Task<Beltaro.Processar.Notas.ServicoNfe.ConsultaResponse> ConsultaAsync(Beltaro.Processar.Notas.ServicoNfe.ConsultaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.nfe-servico.example/nfe/ConsultaEPEC", ReplyAction="*")]
        Beltaro.Processar.Notas.ServicoNfe.ConsultaEPECResponse ConsultaEPEC(Beltaro.Processar.Notas.ServicoNfe.ConsultaEPECRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.nfe-servico.example/nfe/ConsultaEPEC", ReplyAction="*")]
        System.Threading.Tasks.Task<Beltaro.Processar.Notas.ServicoNfe.ConsultaEPECResponse> ConsultaEPECAsync(Beltaro.Processar.Notas.ServicoNfe.ConsultaEPECRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.nfe-servico.example/nfe/ConsultaCompleta", ReplyAction="*")]
        Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaResponse ConsultaCompleta(Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.nfe-servico.example/nfe/ConsultaCompleta", ReplyAction="*")]
        System.Threading.Tasks.Task<Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaResponse> ConsultaCompletaAsync(Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaRequest request);
    }
}
