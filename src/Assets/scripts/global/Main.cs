// The project's own namespace, named by `using Main;` in CmdStart and MooFmShop; it holds nothing.
namespace Main
{
}
