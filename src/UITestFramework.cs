/*
 * An empty UIWindow subclass; all its behavior comes from UIWindow.
 */
using UnityEngine;
using Framework;

public class UITestFramework : UIWindow 
{
}
