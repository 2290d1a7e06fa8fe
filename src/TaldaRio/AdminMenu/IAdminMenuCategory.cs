/*
 * Implemented by menu categories: open and close hooks, plus their GameObject.
 */
using UnityEngine;

namespace TaldaRio
{
    public interface IAdminMenuCategory
    {
        void OnOpen();
        void OnClose();
        GameObject GetGameObject();
    }
}
