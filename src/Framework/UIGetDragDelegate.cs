using UnityEngine;
using UnityEngine.EventSystems;

namespace Framework
{
    /// <summary>
    /// Gives the object that receives a drag.
    /// </summary>
    public delegate GameObject UIGetDragDelegate(PointerEventData eventData);
}
