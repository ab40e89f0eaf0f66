/*
 * Shared enumerations for game and map run state, colours, facing directions, panel levels and
 * hole types.
 */
using UnityEngine;

namespace proSmallPusher
{
    public enum GameState
    {
        Stop,
        Runtime,
        Wating,
    }
    public enum MapState
    {
        Stop,
        Runtime,
    }
    
    public enum ColorType
    {
        PaleBlue,//浅蓝色
        SeaBlue,//深蓝色
        Green,//绿色
        Orange,//橙色
        Purple,//紫色
        Red,//红色
        Yellow,//黄色
    }
    
    public enum Face
    {
        Up,
        Low,
        Left,
        Right
    }

    public enum panelLevel
    {
        /// <summary>
        /// Panels pass this value to UIManager.CreatePanel when they are created. The win flow
        /// opens its panels at Normal.
        /// </summary>
        Normal,Tips
    }
    /// <summary>
    /// 洞的类型
    /// </summary>
    public enum HoleType
    {
        one,two,three
    }
}
