/*
 * Declares a server type whose StartServer method has an empty body.
 */
namespace Renroza.Plugin;
    
class LocalServer
{
    public void StartServer()
    {
    }
}
