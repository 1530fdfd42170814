/*
 * Platform service that reports the device's machine name.
 */
namespace SOLRELIO.Sys
{
    public interface IEnvironmentService 
    {
        string MachineName { get; }
    }
}
