using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace FaceDisplay
{
    /// <summary>
    /// The network factories by display name. Each ANNFactory subclass registers itself from its
    /// static constructor; the registry runs those when it is first used.
    /// </summary>
    public class ANNFactoryRegistry
    {
        private static ANNFactoryRegistry instance;

        public static ANNFactoryRegistry Instance
        {
            get
            {
                if (instance == null)
                {
                    // Set first: the static constructors call back into Instance.
                    instance = new ANNFactoryRegistry();
                    foreach (var type in typeof(ANNFactory).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(ANNFactory)) && !t.IsAbstract))
                        RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                }
                return instance;
            }
        }

        private Dictionary<string, ANNFactory> factories = new Dictionary<string, ANNFactory>();
        public Dictionary<string, ANNFactory> Factories
        {
            get { return factories; }
        }

        public void RegisterFactory(string name, ANNFactory factory)
        {
            factories[name] = factory;
        }
    }
}
