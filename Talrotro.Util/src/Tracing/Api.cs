namespace Talrotro.Util.Tracing.Api
{
    // The namespace that RegistrySettings names; it holds no type of this library.
}
