/*
 * Declares a static ImpactProcessAdvisor holding only a nested, member-less Impact class.
 */
namespace FenvaBex.ProcessManagement;

public static class ImpactProcessAdvisor
{
    public sealed class Impact
    {
    }
}
