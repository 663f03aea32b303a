// Stand-in for the host terminal's dependency container; not this project's code.
using System.Reflection;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Terminal
{
    /// <summary>
    /// Builds objects from their constructors. Registered instances are shared; every other class
    /// is created anew on each request, as are the models behind <see cref="Factory{T}"/> and
    /// <see cref="PresenterBase{TModel, TIn, TOut}"/>.
    /// </summary>
    public class Container
    {
        private readonly Dictionary<Type, object> instancias = [];

        public Container() => Registrar(this);

        public T Registrar<T>(T instancia) where T : notnull
        {
            instancias[typeof(T)] = instancia;
            return instancia;
        }

        public T Resolver<T>() => (T)Resolver(typeof(T));

        public object Resolver(Type tipo)
        {
            if (instancias.TryGetValue(tipo, out var instancia))
                return instancia;
            if (tipo.IsGenericType && tipo.GetGenericTypeDefinition() == typeof(Factory<>))
            {
                var alvo = tipo.GetGenericArguments()[0];
                var criar = typeof(Container).GetMethod(nameof(CriarFactory), BindingFlags.NonPublic | BindingFlags.Instance)!.MakeGenericMethod(alvo);
                return criar.Invoke(this, null)!;
            }
            if (tipo.IsGenericType && tipo.GetGenericTypeDefinition() == typeof(PresenterBase<,,>))
                return Activator.CreateInstance(tipo, Resolver(tipo.GetGenericArguments()[0]))!;
            if (tipo.IsAbstract || tipo.IsInterface)
                throw new InvalidOperationException($"Nothing registered for {tipo.FullName}");
            var construtor = tipo.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var argumentos = construtor.GetParameters().Select(p => Resolver(p.ParameterType)).ToArray();
            return construtor.Invoke(argumentos);
        }

        private Factory<T> CriarFactory<T>() => new(Resolver<T>);
    }
}
