/*
 * Animates a burst of chip sprites flying out from this object, reusing them through a pool. Start
 * fills the pool with 20 hidden copies of the coin prefab. FlyChipAnimation takes chips from the
 * pool one by one, and OnFinish returns each chip after its flight, so both coroutines share the
 * coins list.
 */
using UnityEngine;
using System.Collections;

public class FlyChipEffect : MonoBehaviour {
    public GameObject coin;
    BetterList<UISprite> coins = new BetterList<UISprite>();

    Vector2 endPos1 = new Vector2(-20, 50);
    Vector2 endPos2 = new Vector2(-10, 40);

    float time = 0.5f;
    void Start() {
        for (int i = 0; i < 20; i++) {
            var obj = Object.Instantiate(coin);
            var sp = obj.GetComponent<UISprite>();
            sp.alpha = 0;
            coins.Add(sp);
        }
    }
    void OnGUI() {
        if (GUI.Button(new Rect(0, 0, 100, 100), "aa")) {
            StartAnimation();
        }
        if (GUI.Button(new Rect(100, 0, 100, 100), "aa")) {
            foreach (var sp in coins) {
                sp.gameObject.SetActive(false);
            }
        }
    }

    void StartAnimation() {
        StartCoroutine(FlyChipAnimation());
    }

    IEnumerator FlyChipAnimation() {
        for(int i=0; i<20; i++) {
            UISprite chip = null;
            // If the pool is empty, a new prefab copy is made instead, so a run never stalls and
            // the pool can grow past 20.
            if(coins.size > 0) {
                chip = coins.Pop();
            }
            if(chip == null) {
                chip = Object.Instantiate(coin).GetComponent<UISprite>();
            }

            chip.gameObject.SetActive(true);
            chip.transform.parent = this.transform;
            chip.transform.localPosition = Vector2.zero;
            chip.transform.localScale = new Vector2(0.5f, 0.5f);
            // Even launches go to endPos1 (-20, 50) and odd ones to endPos2 (-10, 40), so chips
            // alternate between two close targets.
            iTween.moveTo(chip.gameObject, time, 0f, i % 2 == 0 ? endPos1 : endPos2);
            chip.GetComponent<TweenScale>().duration = time;
            chip.GetComponent<TweenScale>().PlayForward();
            chip.GetComponent<TweenAlpha>().duration = time;
            chip.GetComponent<TweenAlpha>().PlayForward();
            StartCoroutine(OnFinish(chip));
            // With a 0.1 s gap and a 0.5 s flight, chip i returns at 0.1·i + 0.5 s, so about five
            // are airborne at once.
            yield return new WaitForSeconds(0.1f);
        }
      
    }
    IEnumerator OnFinish(UISprite sp) {
        yield return new WaitForSeconds(time);
        sp.GetComponent<TweenScale>().ResetToBeginning();
        sp.GetComponent<TweenAlpha>().ResetToBeginning();
        coins.Add(sp);
        sp.gameObject.SetActive(false);
    }
}
