/*
 * UI handler contracts. Scenes, popups and overlays each get enter and leave hooks that take an
 * untyped parameter, and all of them share DoDataExchange. The file also declares coroutine show
 * and hide animations and tk2d scroll page and level callbacks.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// DONT_REQUIRE_LISTENER is 0, so it is the default mode.
/// </summary>
public enum MessengerMode { DONT_REQUIRE_LISTENER, REQUIRE_LISTENER }

/// <summary>
/// Message Handlers
/// </summary>
public interface IHandlerBase
{
    void DoDataExchange();
}
public interface IGameScene : IHandlerBase
{
    void OnEnterScene(object param);
    void OnLeaveScene();
}
public interface IPopupWnd : IHandlerBase
{
    void OnEnterPopup(object param);
    void OnLeavePopup();
}
public interface IUIOverlay : IHandlerBase
{
    void OnEnterUIOveray(object param);
    void OnLeaveUIOveray();
}



/// <summary>
/// UI Animations
/// </summary>
public interface IAnimationHandler
{
    IEnumerator CoShowAnimation();
    IEnumerator CoHideAnimation();
}

/// <summary>
/// tk2dUIScrollableArea sub interface api
/// </summary>
public interface IScrollPage
{
    void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
    void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
}
public interface IScrollLevel : IScrollPage
{
    /// <summary>
    /// An implementer must assign enable through the out parameter before returning.
    /// </summary>
    void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable);
}
public enum PAGE_ICON_ALIGN
{
    DISABLE,
    TOP,
    BOTTOM,
}
