/*
 * Declares ProcessEventConsumer, a sealed class without any members.
 */
namespace FenvaBex.ProcessManagement;

public sealed class ProcessEventConsumer
{
}
