/*
 * Compares TeamSide values with == and hashes them by their int value, and adds extensions that
 * map a side to its physics layer and facing direction.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace FenbeTia
{
    [Serializable]
    public class TeamSideComparer : IEqualityComparer<TeamSide>
    {
        public bool Equals(TeamSide x, TeamSide y)
        {
            return x == y;
        }

        public int GetHashCode(TeamSide obj)
        {
            return (int)obj;
        }

        internal static readonly TeamSideComparer Instance = new TeamSideComparer();
    }

    public static class TeamSideExtensions
    {
        #region Layer
        /// <summary>
        /// Any side other than the two players gets the Default layer.
        /// </summary>
        public static int GetLayer(this TeamSide source)
        {
            if(source == TeamSide.PlayerLeft)
                return NConstant.Layer.PlayerLeft;
            else if(source == TeamSide.PlayerRight)
                return NConstant.Layer.PlayerRight;

            return NConstant.Layer.Default;
        }
        #endregion


        #region Forward
        public static Vector3 GetForward(this TeamSide source)
        {
            // The left player faces +x. Every other side, PlayerRight included, faces -x.
            return source == TeamSide.PlayerLeft ? Vector3.right : Vector3.left;
        }
        #endregion
    }
}
