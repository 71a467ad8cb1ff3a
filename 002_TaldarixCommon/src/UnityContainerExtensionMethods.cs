/*
 * Registers an interface-to-type mapping in a Unity container only when the interface has no
 * registration yet, and returns the container for chaining.
 */
using Taldarix.Common.Interfaces;
using Unity;
using Unity.Lifetime;

namespace Taldarix.Common
{
    public static class UnityContainerExtensionMethods
    {
        public static IUnityContainer RegisterTypeIfNotAlreadyRegistered<InterfaceType, InstanceType>(
            this IUnityContainer container, ContainerTypeLifetime lifetime = ContainerTypeLifetime.ContainerControlled) where InstanceType : InterfaceType
        {
            if (UnityContainerExtensions.IsRegistered<InterfaceType>(container) == false)
            {
                // Only Transient is passed through; every other ContainerTypeLifetime value
                // becomes ContainerControlled.
                if (lifetime == ContainerTypeLifetime.Transient)
                    UnityContainerExtensions.RegisterType<InterfaceType, InstanceType>(container, TypeLifetime.Transient);
                else
                    UnityContainerExtensions.RegisterType<InterfaceType, InstanceType>(container, TypeLifetime.ContainerControlled);
            }

            return container;
        }
    }
}
