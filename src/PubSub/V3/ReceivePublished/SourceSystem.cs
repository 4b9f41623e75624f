/*
 * Systems named by publish and subscribe calls; PCM is the only one.
 */
namespace Framework.PubSub.V3.ReceivePublished
{
    public enum SourceSystem
    {
        PCM
    }
}
