// Stand-in for the VoxelBusters native plugins: SfxController imports these namespaces and calls nothing from them.
namespace VoxelBusters.NativePlugins { }
namespace VoxelBusters.NativePlugins.Internal { }
