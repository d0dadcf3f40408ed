/*
 * Fits a panel of tiles into a given area by scaling and shifting the panel. SetSeltaroList must
 * run first: it keeps two copies of the tile list, one sorted by local x and one by local y, which
 * Fitting scans from both ends to find the outermost tiles. Fitting then builds a bounding box
 * around those tiles and picks the largest scale that fits the area without passing maxScale. It
 * either sets the panel's scale and position at once or tweens them. Parameters and the last
 * tweens live in static fields shared by every call.
 */
using UnityEngine;
using System.Collections.Generic;

public class FittingSeltaroPanel{

	//パラメータ
	private static float maxScale = 1.5f;
	private static float duration = 0.2f;
	private static float delay = 0f;
	private static Vector2 seltaroSize = new Vector2(86f, 108f);

	//アニメーションする場合
	private static TweenScale ts = null;
	private static TweenPosition tp = null;
	public static TweenScale tweenScale{
		get{
			return ts;
		}
	}
	public static TweenPosition tweenPosition{
		get{
			return tp;
		}
	}

	//牌リストX(ソート済み)
	private static SeltaroDisplayObject[] seltaroX;
	//牌リストY(ソート済み)
	private static SeltaroDisplayObject[] seltaroY;


	//パラメータを設定する。
	public static void SetParam(float maxScale, float duration, float delay, Vector2 seltaroSize){
		// Copies the values into the shared statics, so they apply to every later Fitting call.
		FittingSeltaroPanel.maxScale = maxScale;
		FittingSeltaroPanel.duration = duration;
		FittingSeltaroPanel.delay = delay;
		FittingSeltaroPanel.seltaroSize.Set(seltaroSize.x, seltaroSize.y);
	}

	//ソートを行う
	public static void SetSeltaroList(List<SeltaroDisplayObject> hdoList){
		// Two separate arrays are needed because one order serves the x extremes and the other the
		// y extremes.
		seltaroX = hdoList.ToArray ();
		seltaroY = hdoList.ToArray ();
		System.Array.Sort(seltaroX, delegate(SeltaroDisplayObject A, SeltaroDisplayObject B){                              
			return (int)(A.transform.localPosition.x - B.transform.localPosition.x);});
		System.Array.Sort (seltaroY, delegate(SeltaroDisplayObject A, SeltaroDisplayObject B) {
			return (int)(A.transform.localPosition.y - B.transform.localPosition.y);
		});
	}

	//フィッティング処理本体
	//targetPanel : フィッティングさせるプレイヤー
	//seltaroAreaSize : 牌サイズ
	//animation : アニメーションするか否か
	//includeDeathSeltaro : 生きていない牌も含むか否か
	public static void Fitting(GameObject targetPanel, Vector2 seltaroAreaSize, bool animation, bool includeDeathSeltaro) {

		//全ての死んでいない or includeDeathHaiがtrueな牌を格納する。
		//0:x最小 1:x最大 2:y最小 3:y最大
		SeltaroDisplayObject[] seltaro = new SeltaroDisplayObject[4];
		
		//最小のX格納
		foreach(var h in seltaroX){
			// The first qualifying tile from each end of each sorted array gives the extreme; dead
			// tiles are skipped unless includeDeathSeltaro is set.
			if(h.seltaroObject.isAlive==true || includeDeathSeltaro==true){
				seltaro[0] = h;
				break;
			}
		}
		//最大のX格納
		for(int i=seltaroX.Length-1; i>=0; --i){
			if(seltaroX[i].seltaroObject.isAlive==true || includeDeathSeltaro==true){
				seltaro[1] = seltaroX[i];
				break;
			}
		}
		//最小のY格納
		foreach(var h in seltaroY){
			if(h.seltaroObject.isAlive==true || includeDeathSeltaro==true){
				seltaro[2] = h;
				break;
			}
		}
		//最大のY格納
		for(int i=seltaroY.Length-1; i>=0; --i){
			if(seltaroY[i].seltaroObject.isAlive==true || includeDeathSeltaro==true){
				seltaro[3] = seltaroY[i];
				break;
			}
		}
		
		//例外 牌が無い
		foreach(var h in seltaro){
			// Stops without change if no tile qualifies; seltaroX and seltaroY must be set by SetSeltaroList
			// first.
			if(h == null){
				return;
			}
		}
		
		//処理に必要な各値を算定する。
		
		//タイル1個分補正してそれぞれの値を取得・格納
		Vector3 posMin = new Vector3(seltaro[0].transform.localPosition.x, seltaro[2].transform.localPosition.y, 0);
		// Tile positions are centres, so half a tile is added on each side; with the default
		// 86x108 size, centres from x -200 to 200 give a box 486 wide.
		posMin.x -= seltaroSize.x * 0.5f;
		posMin.y -= seltaroSize.y * 0.5f;
		//上が+方向なのでそのままで適用。
		Vector3 posMax = new Vector3(seltaro[1].transform.localPosition.x, seltaro[3].transform.localPosition.y, 0);
		posMax.x +=  seltaroSize.x * 0.5f;
		posMax.y +=  seltaroSize.y * 0.5f;
		
		//x,y,zの最小値・最大値で囲むBoundsを作成し、Panelの目標中心座標を求める。
		var bounds = new Bounds(posMin, Vector3.zero);
		bounds.Encapsulate(posMax);
		
		//seltaroAreaSizeに収まるように、拡大率を計算する。
		float scaleX = seltaroAreaSize.x / bounds.size.x;
		float scaleY = seltaroAreaSize.y / bounds.size.y;
		float scale = Mathf.Min(scaleX, scaleY);
		scale = Mathf.Min(scale, maxScale);
		
		//現在の対象パネル情報を取得。
		var nowPos = targetPanel.transform.localPosition;
		//目標の対象パネル情報を作成。
		var goalPos = bounds.center * -1 * scale;
		
		//現在の対象パネル情報を取得。
		var nowScale = targetPanel.transform.localScale;
		//目標の対象パネル情報を作成。
		var goalScale = new Vector3(scale, scale, 1);
		
		//アニメーションする場合
		if(animation==true){

			//既に下の処理が目的とする状態にある場合はアニメーションを行わない。
			var tmpResultScale = nowScale - goalScale;
			var tmpResultPos = nowPos - goalPos;
			// Skips only when both the scale and the position already match.
			if(tmpResultScale.x==0.0f && tmpResultScale.y==0.0f && tmpResultPos.x==0.0f && tmpResultPos.y==0.0f){
				return;
			}

			//thirdPlayerScaleTweenerScale化
			ts = UITweener.Begin<TweenScale>(targetPanel, duration);
			ts.from = nowScale;
			ts.to   = goalScale;
			ts.delay = delay;
			//アニメーション開始
			ts.PlayForward();
			//終了時にNGUIBugを解決するため、再度アクティベートしておく。
			//ナニコレって感じだけどアクティベートしておかないと、
			//UIPanelのDepthの書き換え処理などで、画像がバグる。謎。
			ts.SetOnFinished((delegate(){
				ts.gameObject.SetActive(false);
				ts.gameObject.SetActive(true);
			}));
			//地味に重要な書き換えだった。
			
			//thirdPlayerPositionTweenerPosition化
			tp = UITweener.Begin<TweenPosition>(targetPanel, duration);
			tp.from = nowPos;
			tp.to   = goalPos;
			tp.delay = delay;
			//終了時にNGUIBugを解決するため、再度アクティベートしておく。
			//ナニコレって感じだけどアクティベートしておかないと、
			//UIPanelのDepthの書き換え処理などで、画像がバグる。謎。
			tp.PlayForward();
			tp.SetOnFinished((delegate(){
				tp.gameObject.SetActive(false);
				tp.gameObject.SetActive(true);
			}));

		}
		//しない場合
		else{
			targetPanel.transform.localScale = goalScale;
			targetPanel.transform.localPosition = goalPos;
		}
		
		
		return;
	}
}
