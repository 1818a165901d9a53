/*
 * Delegate types for callbacks that take a single bool, Color32, GameObject or string argument.
 */
using UnityEngine;

namespace ColorSnake.Utils.AbstractDelegates
{
  public delegate void OneBoolArgCallback(bool arg);

  public delegate void OneColor32ArgCallback(Color32 arg);

  public delegate void OneGameObjectArgCallback(GameObject arg);

  public delegate void OneStringArgCallback(string arg);
}
