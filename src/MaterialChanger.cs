/*
 * Recolors a machine: ChangeMaterial looks up the material paired with a color in the inspector
 * list and assigns it to every renderer under this object.
 */
using System;
using UnityEngine;

public class MaterialChanger : MonoBehaviour
{
    /// <summary>
    /// 機体カラー列挙型と対応するMaterialのstruct
    /// </summary>
	[Serializable]
    public struct MachineColorMaterial
    {
        public eMachineColor machineColor;
        public Material machineMaterial;

        public MachineColorMaterial(eMachineColor inMachineColor, Material inMaterial)
        {
            this.machineColor = inMachineColor;
            this.machineMaterial = inMaterial;
        }
    }

    public eMachineColor currentColor;

	public MachineColorMaterial[] machineColorMaterialList;

    /// <summary>
    /// Materialを変更する
    /// </summary>
    public void ChangeMaterial(eMachineColor inMachineColor)
    {
        //カラー列挙型と対応するMaterial
        Material targetMaterial = null;

        //列挙型と一致するmaterialを取得
        foreach(var machineColorMaterial in machineColorMaterialList)
        {
            // The first matching entry wins, so a duplicated color uses its earlier material.
            if(machineColorMaterial.machineColor == inMachineColor)
            {
                // A color with no entry, or an entry whose material is unassigned, leaves
                // targetMaterial null and returns before any renderer changes.
                targetMaterial = machineColorMaterial.machineMaterial;
                break;
            }
        }

        //該当のマテリアルがなかったら終了
        if (targetMaterial == null)
            return;

        //全メッシュのマテリアルを変更
        foreach (var render in GetComponentsInChildren<UnityEngine.Renderer>())
            render.material = targetMaterial;
    }
}
