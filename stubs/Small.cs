// Stand-ins for the small outside libraries the game uses; own code written from the game's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

// Stand-in for TextMesh Pro (TMPro): a text with a color.
namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        /// <summary>
        /// Setting text here only stores the string, while TextMesh Pro's text property also
        /// rebuilds the mesh.
        /// </summary>
        public string text;
        public Color color = Color.white;
    }
}

// Stand-in for Ara Trails (Ara): a trail keeping its points and color.
namespace Ara
{
    public class AraTrail : MonoBehaviour
    {
        public Color initialColor = Color.white;
        public readonly List<Vector3> points = new();
        public void Clear() => points.Clear();
    }
}

// Stand-in for Odin's Sirenix.Utilities: the ForEach extension.
namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var x in source) action(x);
            return source;
        }
    }
}

// Stand-in for IXI scriptable variables: an int kept in a shared asset.
namespace IXI.ScriptableVariables
{
    public class IntVariable : ScriptableObject
    {
        public int Value;
    }
}

// Stand-in for IXI reference variables: an int that is either a constant or a shared IntVariable.
namespace IXI.ReferenceVariables
{
    using IXI.ScriptableVariables;

    [Serializable]
    public class IntReference
    {
        public bool UseConstant;
        public int ConstantValue;
        public IntVariable Variable;

        public void Set(int value, object caller)
        {
            if (UseConstant) ConstantValue = value;
            else Variable.Value = value;
        }

        public static implicit operator int(IntReference r) => r.UseConstant ? r.ConstantValue : r.Variable.Value;
    }
}

// Stand-in for StrangeIoC's mediation API: the interfaces the game's extension calls.
namespace strange.extensions.mediation.api
{
    public interface IMediationBinding { }

    public interface IMediationBinder
    {
        object GetBinding<T>();
    }
}
