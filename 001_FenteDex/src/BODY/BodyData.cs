/*
 * Enumerations for creature body types, their body parts in one flat numbering, and left or right
 * side. Each body type owns a block of six part values, bracketed by Begin and End aliases. The
 * blocks follow TBodyType's order, so part divided by six gives the body type; for example
 * FKWings1 is 22, and 22 / 6 = 3, which is FlyingKitin.
 */
using UnityEngine;
using Common;

namespace BODY
{
    public enum TBodyType
    {
        Homin = 0, //人形生物
        Quadruped, //四足生物
        LandKitin, //陆行虫
        FlyingKitin, //飞行虫
        Fish, //鱼类
        Bird, //鸟类
        Plant, //植物
        /// <summary>
        /// NbBodyTypes is 7, the count of the real types, and UnknownBodyType shares that value.
        /// </summary>
        NbBodyTypes,
        UnknownBodyType = NbBodyTypes
    }

    public enum TBodyPart
    {
        // 人形类型的身体部位
        BeginHomin = 0,
        HHead = 0,
        HChest = 1,
        HArms = 2,
        HHands = 3,
        HLegs = 4,
        HFeet = 5,
        EndHomin = 5,

        // 四足类型的身体部位
        BeginQuadruped = 6,
        QHead = 6,
        QBody = 7,
        QFrontPaws = 8,
        QFrontHooves = 9,
        QRearPaws = 10,
        QRearHooves = 11,
        /// <summary>
        /// EndHomins is 11, the last quadruped part, and closes this block.
        /// </summary>
        EndHomins = 11,

        //陆行虫类型的身体部位
        BeginLandKitin = 12,
        LKHead = 12,
        LKBody = 13,
        LKFrontPaws1 = 14,
        LKFrontPaws2 = 15,
        LKRearPaws1 = 16,
        LKRearPaws2 = 17,
        EndLandKitin = 17,

        //飞虫类型的身体部位
        BeginFlyingKitin = 18,
        FKHead = 18,
        FKBody = 19,
        FKPaws1 = 20,
        FKPaws2 = 21,
        FKWings1 = 22,
        FKWings2 = 23,
        EndFlyingKitin = 23,

        //鱼类型的身体部位
        BeginFish = 24,
        FHead = 24,
        FBody = 25,
        FFrontFins1 = 26,
        FFrontFins2 = 27,
        FRearFins1 = 28,
        FRearFins2 = 29,
        EndFish = 29,

        //鸟类型的身体部位
        BeginBird = 30,
        BHead = 30,
        BBody = 31,
        BFeet1 = 32,
        BFeet2 = 33,
        BWings1 = 34,
        BWings2 = 35,
        EndBird = 35,

        BeginPlant = 36,
        PUpperTrunk = 36,
        PTrunk = 37,
        PLeaves1 = 38,
        PLeaves2 = 39,
        PLowerTrunk = 40,
        PVisibleRoots = 41,
        EndPlant = 41,
        /// <summary>
        /// NbBodyParts is 42, seven types times six parts, and UnknownBodyPart shares that value.
        /// </summary>
        NbBodyParts = 42,
        UnknownBodyPart = NbBodyParts
    }

    public enum TSide
    {
        Right,
        Left
    }
}
