/*
 * Fuel store for a cooking stand. It counts fuel units, advances a burn timer while burning,
 * removes one unit each time the timer passes burnTimePerFuel, and shows one model per remaining
 * unit. UpdateFuel adds Time.deltaTime, so it expects a call each frame from outside, while
 * ForceSetTimer, SetFuelCount and IncrementTimer let sync and time-skip code set state directly. A
 * negative fuelCount means unlimited: GetFuelCount reports int.MaxValue, HasMaxFuel is true and
 * UpdateFuel never consumes it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 油量控制组件，负责管理烹饪炉燃料的燃烧、补充和显示
/// </summary>
public class Fuel : MonoBehaviour
{
    public Item_Base fuelItem;  //燃料物品
    [SerializeField] private List<GameObject> fuelModels; //燃料模型列表
    private int fuelCount;  //当前燃料数量
    private bool burningFuel;  // 是否正在燃烧燃料
    private float burnTimer;  //累计燃烧时间
    /// <summary>
    /// Seconds one unit lasts; private and not serialized, so always 50.
    /// </summary>
    private float burnTimePerFuel = 50f; //每单位燃料维持燃烧的秒数
    [SerializeField] private int maxFuel = 1; //最大可容纳的燃料数量

    // 对外提供最大燃料数
    public int MaxFuel => maxFuel;

    public delegate void OnFuelRemoved();
    public event OnFuelRemoved OnFuelRemovedEvent;

    private void Awake()
    {
        // A negative maxFuel starts the store with that negative count, which is the unlimited
        // case.
        if (maxFuel < 0)
        {
            fuelCount = maxFuel;
        }
        RefreshFuelModels();
    }

    /// <summary>
    /// 更新燃料计时，如果正在燃烧，则累加 Time.deltaTime。
    /// 当累计时间超过 burnTimePerFuel 时，消耗 1 个燃料并减去相应时间。如果燃料数量到了 0，则停止燃烧。最后刷新燃料模型。
    /// </summary>
    public void UpdateFuel()
    {
        if (fuelCount <= 0)
        {
            return;
        }

        if (burningFuel)
        {
            burnTimer += Time.deltaTime;
            // Only one unit is removed per call, so a timer pushed far past the limit by
            // IncrementTimer loses one unit per frame.
            if (burnTimer >= burnTimePerFuel)
            {
                burnTimer -= burnTimePerFuel;
                fuelCount--;
                if (fuelCount <= 0)
                {
                    burnTimer = 0;
                    StopBurning();
                }
                RefreshFuelModels();
                // Listeners hear about every removed unit, including the last one after burning
                // has stopped.
                if (OnFuelRemovedEvent != null)
                {
                    OnFuelRemovedEvent();
                }
            }
        }
    }

    // 当在 Inspector 面板修改参数时调用此方法
    private void OnValidate()
    {
        // 内部确保 fuelModels 不为空
        if (fuelModels != null && fuelModels.Count > 0)
        {
            // 内部确保 fuelModels 数量不超过 maxFuel
            while (fuelModels.Count > maxFuel)
            {
                fuelModels.RemoveAt(fuelModels.Count - 1);
            }
        }
    }

    /// <summary>
    /// 设置当前燃料数量，供外部或快速游戏数据恢复使用。
    /// </summary>
    /// <param name="count">目标燃料数量。</param>
    public void SetFuelCount(int count)
    {
        fuelCount = count;
    }

    /// <summary>
    /// 强制设定计时器值，当同步数据时使用。
    /// 每次减少都会让 fuelCount 减1。
    /// </summary>
    /// <param name="value">计时器剩余时间。</param>
    public void ForceSetTimer(float value)
    {
        burnTimer = value;
        // Example: value 120 removes two units and leaves the timer at 20.
        while (burnTimer >= burnTimePerFuel)
        {
            burnTimer -= burnTimePerFuel;
            fuelCount--;
        }
        RefreshFuelModels();
    }

    /// <summary>
    /// 手动增加计时器。
    /// 注意：模型刷新仍交由外部或其他方法处理。
    /// </summary>
    /// <param name="amount">要增加的时间数值。</param>
    public void IncrementTimer(float amount)
    {
        // Only the timer moves; units are consumed later by UpdateFuel or ForceSetTimer.
        burnTimer += amount;
    }

    /// <summary>
    /// 获取当前燃烧计时器的值。
    /// </summary>
    /// <returns>燃烧计时器的浮点数值。</returns>
    public float GetTimer()
    {
        return burnTimer;
    }

    /// <summary>
    /// 获取正在燃烧的物品的归一化值。
    /// </summary>
    /// <returns>一个介于0和1之间的浮点数，表示燃烧时间与最大可燃烧时间的比例。</returns>
    public float GetBurningNormal()
    {
        return burnTimer / burnTimePerFuel;
    }

    /// <summary>
    /// 获取当前燃料数量。
    /// </summary>
    /// <returns>当前燃料数量的整数，返回值不会为负数。</returns>
    public int GetFuelCount()
    {
        if (fuelCount < 0)
        {
            return int.MaxValue;
        }
        return fuelCount;
    }

    /// <summary>
    /// 获取剩余燃料燃烧所需的总时间。
    /// 剩余时间 = (当前剩余的完整燃料单位 * 每个燃料可燃烧的时间) + (当前正在燃烧的计时部分的剩余时间)。
    /// </summary>
    /// <returns>剩余的秒数。</returns>
    public float GetBurnSecondsLeft()
    {
        // Example: two units with 10 s already burnt give 50 × 1 + (50 − 10) = 90 s.
        return burnTimePerFuel * (fuelCount - 1) + (burnTimePerFuel - burnTimer);
    }

    /// <summary>
    /// 增加燃料数量（限制在 0 到 maxFuel 之间），并刷新模型。
    /// </summary>
    /// <param name="amount">要增加的燃料数量。</param>
    public void AddFuel(int amount)
    {
        // Clamped to the range 0..maxFuel, so adding 3 to 1 with maxFuel 2 gives 2; a negative
        // amount can empty the store, which stops burning.
        fuelCount = Mathf.Clamp(fuelCount + amount, 0, maxFuel);

        if (fuelCount <= 0)
        {
            burnTimer = 0f;
            StopBurning();
        }
        RefreshFuelModels();
    }

    /// <summary>
    /// 判断当前燃料是否已达到上限。
    /// </summary>
    /// <returns>
    /// 如果最大燃料为负数（无限制），或当前燃料数量小于0（无限制），或当前燃料数量等于最大值，则返回 true；
    /// 否则返回 false。
    /// </returns>
    public bool HasMaxFuel()
    {
        if (MaxFuel < 0) return true;
        if (fuelCount < 0) return true;
        return fuelCount == maxFuel;
    }

    /// <summary>
    /// 当前是否处于燃烧状态（正在消耗燃料）。
    /// </summary>
    /// <returns>如果正在消耗燃料，则返回 true，否则返回 false。</returns>
    public bool IsBurning()
    {
        return burningFuel;
    }

    /// <summary>
    /// 如果当前没有正在燃烧且燃料数量不为0，则开始消耗燃料。
    /// </summary>
    public void StartBurning()
    {
        // A count of exactly 0 refuses to start, while a negative, unlimited count can burn.
        if (burningFuel || fuelCount == 0) return;
        burningFuel = true;
    }

    /// <summary>
    /// 停止燃料消耗。
    /// </summary>
    public void StopBurning()
    {
        burningFuel = false;
    }

    /// <summary>
    /// 根据 fuelModels 列表刷新燃料模型，当燃料数量足够时显示，否则隐藏
    /// </summary>
    private void RefreshFuelModels()
    {
        if (fuelModels == null || fuelModels.Count == 0)
        {
            return;
        }
        for (int i = 0; i < fuelModels.Count; i++)
        {
            // Model i shows only while i < fuelCount; for example, 2 units with 3 models shows the
            // first two.
            if (i < fuelCount)
            {
                fuelModels[i].SetActive(true);
            }
            else
            {
                fuelModels[i].SetActive(false);
            }
        }
    }
}
