using UnityEngine;
using DG.Tweening;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace PrivoTro.DragonFire
{
    public class LocalUnitHandler : UnitHandler
    {

        #region CONFIGURATION
        public override void Init()
        {
            base.Init();

        }


        public override void AfterSetup()
        {


            base.AfterSetup();


        }
        #endregion
    }
}
