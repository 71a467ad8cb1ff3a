namespace Taldarix.Common.Interfaces
{
    public enum ContainerTypeLifetime
    {
        // Manaces the Container's lifetime.
        ContainerControlled,
        // A new container will be created each time it is called
        Transient
    }
}
