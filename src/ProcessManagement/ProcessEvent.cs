/*
 * Declares ProcessEvent, a sealed class without any members.
 */
namespace FenvaBex.ProcessManagement;

public sealed class ProcessEvent
{
}
