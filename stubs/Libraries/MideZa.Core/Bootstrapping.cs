// Stand-in for MideZa.Core.Bootstrapping (an outside library of the launcher), written from its callers.
using System.Threading.Tasks;

namespace MideZa.Core.Bootstrapping
{
    public interface IAsyncBootstrapper
    {
        Task Bootstrap();
    }
}
