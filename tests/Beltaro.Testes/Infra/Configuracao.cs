using Xunit;

// Main do Bloco X guarda estado estático e o BX.cfg fica ao lado da DLL: os testes não rodam em paralelo.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
