// The sound managers (BGMManager, SEManager) are global types, so SceneBase and the other
// callers reach them without an import. Some game controllers still import the namespace Sound,
// which holds no types; this declaration is what lets that import compile.
namespace Sound
{
}
