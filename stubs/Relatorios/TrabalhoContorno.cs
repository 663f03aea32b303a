// Stand-in for the host terminal's job records (the job's imported boundary and guide lines); not this project's code.
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados
{
    public partial class Trabalho
    {
        /// <summary>The job's boundary, as imported on a navigation screen.</summary>
        public GeoPolygon2D? Bordadura { get; set; }

        /// <summary>The job's guide lines, as imported on a navigation screen.</summary>
        public GeoPolyLine2D[] Linhas { get; set; } = [];
    }
}
