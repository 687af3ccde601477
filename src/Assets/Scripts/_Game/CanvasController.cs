/*
 * Singleton exposing the canvas's rect, canvas and scaler components.
 */
using AFramework;
using UnityEngine;
using UnityEngine.UI;


public class CanvasController : SingletonMono<CanvasController>{
	public RectTransform RectTransformComp;
	public Canvas CanvasComp;
	public CanvasScaler CanvasScalerComp;
}
