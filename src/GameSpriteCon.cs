/*
 * Runs a timing game in which food items travel along a three-point path from moveStart through
 * moveMid to moveEnd, each with a plate on the same path, while animals queue at fixed slots.
 * Update reads a tap or the Space or V key and looks for a food inside the horizontal band of
 * tipArea. A food matching the front animal's type scores perfect, best or good by its distance
 * from the animal and sends that animal away; a mismatch ends the round. Foods, plates and animals
 * are kept in lists used as pools, and objects leave play through the Set...ToPool methods.
 * InitMoveSpritePool must run before StartGame because it creates every list, and results go out
 * through the three delegates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class GameSpriteCon : MonoBehaviour {

    /// <summary>
    /// Parking position in world units for idle pooled objects, so they stay out of play without
    /// being deactivated.
    /// </summary>
    Vector2 hidePosition = new Vector2(100, 0);
    public DelegateGameOver delegate_gameOver;
    public DelegateGameOver delegate_showPassGame;
    public DelegateScore delegate_score;
    public DelegateTeamNum delegate_teamNum;

    /// <summary>
    /// Gates Update and the late-arrival callback in CreatTargetSprite. Only StartGame sets it
    /// true; InitData, PassGame and GameOver clear it.
    /// </summary>
    bool m_bIsGame = false;
    //触碰点
    public Transform moveStart;
    //跳跃点
    public Transform moveMid ;
    //终点
    public Transform moveEnd ;

    /// <summary>
    /// World positions copied in InitMovePosition; moving the transforms later has no effect until
    /// that method runs again.
    /// </summary>
    Vector2 vec_moveStart;
    Vector2 vec_moveMid ;
    Vector2 vec_moveEnd ;

    /// <summary>
    /// X the newest food must pass before the next one spawns. It is derived once in
    /// InitMovePosition, so later changes to spriteDistance reach it only when that method runs
    /// again.
    /// </summary>
    float startCreatSpriteX;

    public Transform[] animalPosTran;
    /// <summary>
    /// Slot meanings by index: 0 spawn point, 1 waiting spot for late arrivals, 2 to 6 queue slots
    /// (front at 6), 7 exit point. animalPosTran therefore needs at least eight entries.
    /// </summary>
    Vector2[] animalPos;

    public Image tipArea;
    /// <summary>
    /// Edges of the hit band in world x; a food counts only while strictly between them.
    /// </summary>
    float shotPosXMin ;
    float shotPosXMax;

    public int foodNum;
    /// <summary>
    /// Every moveTargetNum-th food is forced to the front animal's type, so a match keeps turning
    /// up.
    /// </summary>
    public int moveTargetNum = 3;

    public GameObject prefabSprite; //移动食物
    public GameObject prefabAniSprite; //目标动物对象
    public GameObject prefabPlateSprite;

    /// <summary>
    /// Idle foods wait in the pool; foods in play are in moveSpriteList, oldest first.
    /// </summary>
    List<MoveSpriteCon> moveSpritePool; //移动食物对象池
    List<MoveSpriteCon> moveSpriteList;

    List<ActionBezier> pool_plateSprite;


    void Start(){

	}

    bool isInitData = false;
    /// <summary>
    /// Travel time of each food and plate, also used as the delay before ShowPassGame and
    /// ShowGameOver. It drops toward foofMoveTimeMin as the level rises.
    /// </summary>
    float foofMoveTime = 0;
    public float foofMoveTimeMin;
    public float foofMoveTimeMax;

    float spriteDistance = 0;
    public float spriteDistanceMin;
    public float spriteDistanceMax;

    float animalTime_count = 0; 
    float animalTime =0;
    public float animalTimeMin;
    public float animalTimeMax;
    /// <summary>
    /// A hit scores perfect within half this distance, best within the full distance, and good
    /// beyond it. With 0.15, perfect is up to 0.075.
    /// </summary>
    public float comboDistance = 0.15f;//连击判定距离

    public Animator ani_cook_hand;
    public Animator ani_tip;
    public Animator ani_cook;

    [Header("最大数值上限等级")]
    public float maxLevelConfig = 10;
    List<AnimalSpriteCon> targetSpritePool;//目标动物对象池
    List<AnimalSpriteCon> targetSpriteList;//当前动物队列

    /// <summary>
    /// Animals spawned while the queue already held five, still walking to animalPos[1].
    /// </summary>
    List<AnimalSpriteCon> list_newAnimal;

    public GameObject obj_adsTip;
    public Text adsTodayTip;
    public Text adsTotalTip;

    public TextGradeCon textGradeCon;

    //--------------------------------------------------------------------------------------------------//
    //数据初始化
    public void InitData()
    {
        // A second call returns without resetting anything; ResetData restores the timing values
        // between rounds.
        if(isInitData)
        {
            return;
        }
        m_bIsGame = false;
        spriteDistance = spriteDistanceMax;
        foofMoveTime = foofMoveTimeMax;
        animalTime = animalTimeMax;
        animalTime_count = 0;
        InitMovePosition();
        isInitData = true;
    }

    public void InitMoveSpritePool(){
        
        textGradeCon.InitPool();
        moveSpritePool = new List<MoveSpriteCon>();
        moveSpriteList = new List<MoveSpriteCon>();
        // Pre-builds 20 foods, 10 animals and 10 plates. Each pool grows on demand when empty.
        for(int i=0; i<20; i++){
            var obj = Instantiate(prefabSprite,transform);
			obj.transform.position = hidePosition;
            if(GlobleData.Instance().isMatchWith)
            {
                // On screens taller than the target ratio, every pooled object is shrunk by
                // matchScle.
                obj.transform.localScale =Vector3.one * GlobleData.Instance().matchScle;
            }
            moveSpritePool.Add(obj.GetComponent<MoveSpriteCon>());
        }

        targetSpritePool = new List<AnimalSpriteCon>();
        targetSpriteList = new List<AnimalSpriteCon>();
        for (int i = 0; i < 10; i++)
        {
			var obj = Instantiate(prefabAniSprite, transform);
			obj.transform.position = hidePosition;
			if (GlobleData.Instance().isMatchWith)
			{
				obj.transform.localScale = Vector3.one * GlobleData.Instance().matchScle;
			}
            targetSpritePool.Add(obj.GetComponent<AnimalSpriteCon>());
        }

        list_newAnimal = new List<AnimalSpriteCon>();
        pool_plateSprite = new List<ActionBezier>();
        for (int i = 0; i < 10; i++)
        {
            var obj = Instantiate(prefabPlateSprite, transform);
            obj.transform.position = hidePosition;
            if (GlobleData.Instance().isMatchWith)
            {
                obj.transform.localScale = Vector3.one * GlobleData.Instance().matchScle;
            }
            pool_plateSprite.Add(obj.GetComponent<ActionBezier>());
        }
    }

    //食物碰撞位置初始化方法
    public void InitMovePosition(){
        // The band is tipArea's centre x plus or minus half its sizeDelta width divided by 100.
        // For example, centre 0 and width 200 give a band from -1 to 1.
        shotPosXMin = tipArea.transform.position.x - tipArea.rectTransform.sizeDelta.x*0.5f/100f;
        shotPosXMax = tipArea.transform.position.x + tipArea.rectTransform.sizeDelta.x*0.5f/100f;

        vec_moveStart = moveStart.position;
        vec_moveMid = moveMid.position;
        vec_moveEnd = moveEnd.position;
        animalPos = new Vector2[animalPosTran.Length];
        for(int i=0;i<animalPosTran.Length;i++){
            // Only the spawn slot is divided by matchScle on tall screens; the other slots are
            // taken as they stand.
            if(i==0)
            {
                if(GlobleData.Instance().isMatchWith)
                {
                    animalPos[i] = animalPosTran[i].position/GlobleData.Instance().matchScle;
                }
                else
                {
                    animalPos[i] = animalPosTran[i].position;
                }
            }
            else
            {
                animalPos[i] = animalPosTran[i].position;
            }
            
        }
        startCreatSpriteX = vec_moveStart.x + spriteDistance;
    }

    //--------------------------------------------------------------------//
    //移动食物池子方法--start
    MoveSpriteCon GetMoveSpriteFromPool(){
        MoveSpriteCon food;
        if(moveSpritePool.Count>0){
            // Takes from the front and returns to the back, so pooled objects are reused in
            // rotation. An empty pool grows by instantiating a new one, scaled as the pool was.
            food = moveSpritePool[0];
            moveSpritePool.RemoveAt(0);
        }else{
            var obj = Instantiate(prefabSprite,transform);
            if(GlobleData.Instance().isMatchWith)
            {
                obj.transform.localScale =Vector3.one * GlobleData.Instance().matchScle;
            }
            food = obj.GetComponent<MoveSpriteCon>();
        }
        return food;
    }

    /// <summary>
    /// SetParent is needed because a hit reparents the food under its animal.
    /// </summary>
    void SetMoveSpriteToPool(MoveSpriteCon _sprite){
        _sprite.transform.position = hidePosition;
        _sprite.transform.SetParent(this.transform);
        _sprite.StopActionMove();
        moveSpritePool.Add(_sprite);
    }

    //移除一个
    ActionBezier GetPlateSpriteFromPool()
    {
        ActionBezier plate;
        if (pool_plateSprite.Count > 0)
        {
            plate = pool_plateSprite[0];
            pool_plateSprite.RemoveAt(0);
        }
        else
        {
            GameObject obj = Instantiate(prefabPlateSprite, transform);
            if (GlobleData.Instance().isMatchWith)
            {
                obj.transform.localScale = Vector3.one * GlobleData.Instance().matchScle;
            }
            plate = obj.GetComponent<ActionBezier>();
        }
        return plate;
    }

    /// <summary>
    /// Plates are never reparented, so only their position and action are reset.
    /// </summary>
    void SetPlateSpriteToPool(ActionBezier _sprite)
    {
        _sprite.transform.position = hidePosition;
        _sprite.StopAction();
        pool_plateSprite.Add(_sprite);
    }
    //移动食物池子方法--end
    //--------------------------------------------------------------------//
    int moveSpriteNum =0;

    public void StartGame()
    {
        m_bIsGame = true;
        CreatMoveSprite();
        CreatTargetSprite();
    }

    //创建移动食物
    void CreatMoveSprite(){
        // With moveTargetNum 3, foods one and two get random types and the third copies the front
        // animal's type, then the counter resets. While no animal is queued, the counter keeps
        // growing, so the next food spawned with an animal present is forced.
        moveSpriteNum++;
        int type =0;
        if(moveSpriteNum>=moveTargetNum && targetSpriteList.Count>0)
        {
            type = targetSpriteList[0].m_nType;
            moveSpriteNum = 0;
        }
        else
        {
            // The integer Range excludes its upper bound, giving types 1 to foodNum.
            type = UnityEngine.Random.Range(1, foodNum + 1);
        }
        
        MoveSpriteCon food =  GetMoveSpriteFromPool();
        food.UpdateType(type);
        food.transform.position = vec_moveStart;
        // The path-complete callback handles a food that was never hit, returning it to the pool
        // and dropping it from the list.
        food.StartMove(foofMoveTime,vec_moveStart, vec_moveMid, vec_moveEnd, () =>
        {
            SetMoveSpriteToPool(food);
            moveSpriteList.Remove(food);
        });
        moveSpriteList.Add(food);


        // The plate has its own callback, so a plate whose food was caught still runs to the end
        // of the path.
        ActionBezier plate = GetPlateSpriteFromPool();
        plate.transform.position = vec_moveStart;
        plate.StartBezier2Move(foofMoveTime, vec_moveStart, vec_moveMid, vec_moveEnd, () =>
        {
            SetPlateSpriteToPool(plate);
        });
    }

    //--------------------------------------------------------------------//
    public void ResetData(){

        // Drops any pending ShowPassGame or ShowGameOver Invoke, so a reset during the delay
        // doesn't fire them later.
        CancelInvoke();

        spriteDistance = spriteDistanceMax;
        foofMoveTime = foofMoveTimeMax;
        moveSpriteNum = 0;

        animalTime = animalTimeMax;
        animalTime_count = 0;

        // Animals already walking to the exit are in neither list; they return through their own
        // callback. Plates have no list and go back only through their path callback.
        if(moveSpriteList.Count>0){
            for(int i=0;i<moveSpriteList.Count;i++){
                SetMoveSpriteToPool(moveSpriteList[i]);
            }
            moveSpriteList.Clear();
        }

        if(targetSpriteList.Count>0){
            for(int i=0;i<targetSpriteList.Count;i++){
                SetTargetSpriteToPool(targetSpriteList[i]);
            }
            targetSpriteList.Clear();
        }

        if (list_newAnimal.Count > 0)
        {
            for (int i = 0; i < list_newAnimal.Count; i++)
            {
                SetTargetSpriteToPool(list_newAnimal[i]);
            }
            list_newAnimal.Clear();
        }
    }

    //--------------------------------------------------------------------//
    //目标动物池子方法--start
    AnimalSpriteCon GetTargetSpriteFromPool(){
        AnimalSpriteCon animal;
        if(targetSpritePool.Count>0){
            animal = targetSpritePool[0];
            targetSpritePool.RemoveAt(0);
        }else{
            var obj = Instantiate(prefabAniSprite,transform);
            if (GlobleData.Instance().isMatchWith)
            {
                obj.transform.localScale = Vector3.one * GlobleData.Instance().matchScle;
            }
            animal = obj.GetComponent<AnimalSpriteCon>();
        }
        return animal;
    }

    void SetTargetSpriteToPool(AnimalSpriteCon _sprite){
        _sprite.transform.position = hidePosition;
        // Clearing isActive and the sort order leaves a reused animal in a neutral state before
        // CreatTargetSprite sets it up again.
        _sprite.UpdateOrderInLayer(0);
        _sprite.isActive = false;
        _sprite.StopAnimation();
        targetSpritePool.Add(_sprite);
    }

    //创建目标动物
    void CreatTargetSprite(){
        AnimalSpriteCon animal = GetTargetSpriteFromPool();
        // Animal types are always 1 to 5, independent of foodNum.
        int type = UnityEngine.Random.Range(1, 6);
        animal.UpdateType(type);
        animal.transform.position = animalPos[0];
        animal.isActive = true;
        // Sort order 4 keeps a newly spawned animal behind queued ones, which use 10 minus their
        // index.
        animal.UpdateOrderInLayer(4);

        // With five animals already queued, the newcomer waits in list_newAnimal. If the queue is
        // still full when it arrives, the round is lost; otherwise it joins the end of the queue.
        // A round that has already ended leaves it waiting until ResetData.
        if(targetSpriteList.Count>=5){
            list_newAnimal.Add(animal);
            animal.StartNewAnimalMove(animalPos[1], () =>{
                if (!m_bIsGame)
                {
                    return;
                }
                if (targetSpriteList.Count >= 5)
                {
                    GameOver();
                    animal.InLose();
                    ani_tip.SetBool("warn", false);
                    ani_tip.Play("tip_1", 0, 0f);
                }
                else
                {
                    list_newAnimal.Remove(animal);
                    targetSpriteList.Add(animal);
                    UpdateTargetSpritePos();
                }
            });
        }else{
            targetSpriteList.Add(animal);
            UpdateTargetSpritePos();
        }
    }

    /// <summary>
    /// The front animal (i = 0) goes to animalPos[6] with sort order 10, and the fifth (i = 4) goes
    /// to animalPos[2] with order 6. delegate_teamNum must be assigned before the first call.
    /// </summary>
    void UpdateTargetSpritePos(){
        for(int i=0; i<targetSpriteList.Count; i++){
			int posY = 6 - i;
			targetSpriteList[i].UpdateTargetPos(animalPos[posY], posY);
			targetSpriteList[i].UpdateOrderInLayer(10 - i);
        }
        delegate_teamNum(targetSpriteList.Count);

        // The warning shows once four or more animals are queued, one short of the five that ends
        // the round.
        if (targetSpriteList.Count < 4)
        {
            ani_tip.SetBool("warn", false);
        }
        else
        {
            ani_tip.SetBool("warn", true);
        }
    }
    //目标动物池子方法--end
    //--------------------------------------------------------------------//

    //游戏胜利
    public void PassGame()
    {
        m_bIsGame = false;
        // The delay lets foods already on screen finish their paths before the result screen.
        this.Invoke("ShowPassGame", foofMoveTime);
    }

    void ShowPassGame()
    {
        ani_cook.Play("Cooker_happy_in", 0, 0f);
        delegate_showPassGame();
        ResetData();
        ani_tip.SetBool("warn", false);
        ani_tip.Play("tip_hide", 0, 0f);
    }
    //游戏失败，准备跳转结算界面
    public void GameOver(){

        // Each loss adds to the ad counter. The tip appears once GlobleData reports three or more.
        GlobleData.Instance().AdsCount();
        if(GlobleData.Instance().isShowAds())
        {
            adsTodayTip.text = GlobleData.Instance().adsTodayNum.ToString();
            adsTotalTip.text = GlobleData.Instance().adsTotal.ToString();
            obj_adsTip.SetActive(true);
        }

        // Range(0, 3) yields 0 to 2, so one of three effects, 8_1 to 8_3, is played.
        int playNum = UnityEngine.Random.Range(0, 3) + 1;
        string audioName = "8_" + playNum.ToString();
        AudioManager.instance.PlayEffect(audioName);
        m_bIsGame = false;

        Invoke("ShowGameOver", foofMoveTime);
    }

    //跳转结算界面
    void ShowGameOver(){
        if (obj_adsTip.activeSelf)
        {
            obj_adsTip.SetActive(false);
        }
        // Compares the current score with the stored best to choose the happy or the kneeling
        // cooker entry.
        if (GlobleData.Instance().IsNewScore())
        {
            ani_cook.Play("Cooker_happy_in", 0, 0f);
        }
        else {
            ani_cook.Play("Cooker_knees_in", 0, 0f);
        }
        delegate_gameOver();
        ResetData();
        ani_tip.SetBool("warn", false);
        ani_tip.Play("tip_hide", 0, 0f);
    }

    //由于崩溃时厨师位置将隐藏，需要重置位置
    public void HideCooker()
    {
        // Leaves through the exit animation that matches the state the cooker is currently in.
        if (ani_cook.GetCurrentAnimatorStateInfo(0).IsName("Cooker_knees_loop"))
        {
            ani_cook.Play("Cooker_knees_out", 0, 0f);
        }
        else {
            ani_cook.Play("Cooker_happy_out", 0, 0f);
        }
    }

    //每帧刷新
    void Update () {
        if (!m_bIsGame)
        {
            return;
        }
        bool isClick = false;
        // A key press or any touch beginning this frame counts as a single click, however many
        // occurred.
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.V))
        {
            isClick = true;
        }

        for (int i = 0; i < Input.touches.Length; i++)
        {
            if (Input.touches[i].phase == TouchPhase.Began)
            {
                isClick = true;
            }
        }
        // A click does nothing unless the front animal reports it can take food.
        if (moveSpriteList.Count>0 && targetSpriteList.Count > 0 && isClick && targetSpriteList [0].isCouldGetFood())
        {

            // Scans oldest first and stops after the first food inside the band, so one click
            // resolves at most one food.
            for(int i=0; i<moveSpriteList.Count;i++){
                MoveSpriteCon food =moveSpriteList[i];
                if(food.transform.position.x > shotPosXMin){
                    if(food.transform.position.x < shotPosXMax){
                        //碰撞成功
                        ani_cook_hand.Play("H_hand_click",0,0.2f);
                        AudioManager.instance.PlayEffect("6");
                        AnimalSpriteCon animal = targetSpriteList[0];
                        if(food.m_nType==animal.m_nType){
                            //吃东西动画
                            //成功
                            float distance = food.transform.position.x - animal.transform.position.x;
                            float distance_target = distance;
                            distance = Mathf.Abs(distance);
                            if (distance <= comboDistance * 0.5f)
                            {
                                textGradeCon.ShowGrade(GradeType.perfect);
                                delegate_score(GradeType.perfect);
                            }
                            else if (distance <= comboDistance)
                            {
                                textGradeCon.ShowGrade(GradeType.best);
                                delegate_score(GradeType.best);
                            }
                            else
                            {
                                textGradeCon.ShowGrade(GradeType.good);
                                delegate_score(GradeType.good);
                            }
                            //更新难度
                            UpdateLevelData();
                            //计算x
                            food.transform.SetParent(animal.transform);
                            food.transform.localPosition = new Vector2(distance_target, 0);
                            food.StopActionMove();
                            animal.UpdateOrderInLayer(11);
                            // After the eating animation, the animal starts leaving, the food
                            // returns to the pool, and the animal walks to animalPos[7] before
                            // returning to its own pool.
                            animal.InGetFood(()=>{
                                animal.InLeave();
                                SetMoveSpriteToPool(food);
                                animal.StartFinishlMove(animalPos[7],()=>{
                                    SetTargetSpriteToPool(animal);
                                });
                            });
                            // The animal leaves the queue at once so the next one moves up while
                            // it is still eating.
                            targetSpriteList.RemoveAt(0);
                            UpdateTargetSpritePos();
                            moveSpriteList.Remove(food);
                        }else{
                            //失败
                            food.transform.SetParent(animal.transform);
                            food.transform.localPosition = Vector2.zero;
                            food.StopActionMove();
                            GameOver();
                            animal.InLose();
                            ani_tip.SetBool("warn", false);
                            ani_tip.Play("tip_2", 0, 0f);
                        }
                        break;
                    }
                }
            }
        }

        //创建食物
        if (moveSpriteList.Count > 0)
        {
            // A new food spawns when the newest one passes startCreatSpriteX, or at once when none
            // are in play.
            int maxNum = moveSpriteList.Count - 1;
            if (moveSpriteList[maxNum].transform.position.x > startCreatSpriteX)
            {
                CreatMoveSprite();
            }
        }
        else
        {
            CreatMoveSprite();
        }

        //创建动物
        animalTime_count += Time.deltaTime;
        if (animalTime_count > animalTime) {
            CreatTargetSprite();
            animalTime_count = 0;
        }
    }

    void UpdateLevelData()
    {
        // The level is turned into a 0 to 1 fraction. Level 5 with maxLevelConfig 10 gives 0.5, so
        // each value sits halfway between its max and min; level 10 or above clamps to the min
        // values.
        float nowLevel = GlobleData.Instance().m_nLevel / maxLevelConfig;
        nowLevel = Mathf.Min(nowLevel, 1f);

        foofMoveTime = foofMoveTimeMax - (nowLevel * (foofMoveTimeMax - foofMoveTimeMin));
        spriteDistance = spriteDistanceMax - (nowLevel * (spriteDistanceMax - spriteDistanceMin));
        animalTime = animalTimeMax - (nowLevel * (animalTimeMax - animalTimeMin));
    }

    /// <summary>
    /// Callbacks for pass and game over, per-hit grades, and queue length, invoked without null
    /// checks.
    /// </summary>
    public delegate void DelegateGameOver();
    public delegate void DelegateScore(GradeType _type);
    public delegate void DelegateTeamNum(int _num);
}
