/*
 * Holds a tk2dSprite reference; its DoDataExchange does nothing.
 */
using UnityEngine;

public class MissionIconHandler : MonoBehaviour, IWidget, IHandlerBase {

    public tk2dSprite sprite;

    public void DoDataExchange() {

    }
}
