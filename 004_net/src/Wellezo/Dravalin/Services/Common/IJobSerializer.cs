/*
 * Converts a job to a string and back; Deserialize also takes an extra string argument.
 */
namespace Wellezo.Dravalin.Services.Common
{
    public interface IJobSerializer<TJob>
    {
        string Serialize(TJob job);
        TJob Deserialize(string data, string additional);
    }
}
