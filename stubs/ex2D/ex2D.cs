// Stand-in for ex2D's namespace: only makes `using ex2D;` compile (ex2D 1.x types live in the global namespace).
namespace ex2D;

public static class exNamespace
{
}
