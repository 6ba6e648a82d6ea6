using System;
using System.IO;
using System.Reflection;
using Eco.Core.IoC;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Shared.Math;

//The ModUtils library the mod used to load from an embedded ModUtils.dll; the logic it shares lives in utils.ModUtils

namespace ModUtils
{
    public static class debug
    {
        public static void PrintDebugLine(string message)
        {
            utils.ModUtils.PrintDebugLine(message);
        }
    }

    public static class inventoryUtils
    {
        public static int getActualMaxAccept(this Inventory inventory, Item item, int maxQuantity, bool playerCheck = true)
        {
            return utils.ModUtils.getActualMaxAccept(inventory, item, maxQuantity, playerCheck);
        }
    }

    public static class worldUtils
    {
        public static WorldArea getAreaFromPos(Vector2i pos)
        {
            return utils.ModUtils.getAreaFromPos(pos);
        }

        /// <summary>
        /// Removes the objects standing in the box, then every block left in it; both corners are
        /// inside.
        /// </summary>
        public static void ClearArea(Vector3i from, Vector3i to)
        {
            foreach (WorldObject curObject in ServiceHolder<IWorldObjectManager>.Obj.All)
            {
                Vector3i pos = curObject.Position;
                if (pos.X >= from.X && pos.X <= to.X && pos.Y >= from.Y && pos.Y <= to.Y && pos.Z >= from.Z && pos.Z <= to.Z)
                {
                    curObject.Destroy();
                }
            }
            foreach (Vector3i pos in Vector3i.XYZIterInclusive(from, to))
            {
                Eco.World.World.DeleteBlock(pos);
            }
        }
    }

    public static class assemblyResolve
    {
        /// <summary>
        /// Answers requests for the assembly held in the resource; it is read on the first request.
        /// </summary>
        public static void RegisterEmbeddedAssembly(Assembly assembly, string resourceName)
        {
            Assembly loaded = null;
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                if (loaded == null)
                {
                    using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                    {
                        byte[] buffer = new byte[stream.Length];
                        stream.ReadExactly(buffer);
                        loaded = Assembly.Load(buffer);
                    }
                }
                return loaded.GetName().Name == new AssemblyName(args.Name).Name ? loaded : null;
            };
        }
    }
}

namespace ModUtils.Replacements
{
}
