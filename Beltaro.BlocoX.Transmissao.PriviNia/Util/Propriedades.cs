/*
 * Checks by reflection that each public string property of an object is filled, throwing
 * ArgumentNullException naming the first null or empty one found; properties of other types are
 * not checked.
 */
using System;
using System.Reflection;

namespace Beltaro.BlocoX.Transmissao.PriviNia.Util
{
    public class Propriedades
    {
        public void ValidarPropriedadesDeClasse(object classe)
        {
            var propriedadesDaClasse = classe.GetType().GetProperties();
            foreach (PropertyInfo propriedade in propriedadesDaClasse)
            {
                if (propriedade.PropertyType == typeof(string))
                {
                    if (string.IsNullOrEmpty((string)propriedade.GetValue(classe)))
                    {
                        throw new ArgumentNullException(propriedade.Name, $"A propriedade {propriedade.Name} não foi preenchida. Verifique.");
                    }
                }
            }
        }
    }
}
