/*
 * Bends a bone chain toward a target by cyclic coordinate descent, one bone per requested step.
 * Awake caches each bone's IKConstraint. LateUpdate runs after animation has posed the bones, so
 * each time NextStep is set it turns the current bone about its green axis and then its red axis.
 * This points the last bone further at the target, and the index then moves back through the list,
 * wrapping to the bone before the effector.
 */
using UnityEngine;

using System.Collections.Generic;

namespace BranoRix.Animations.IK {
	public static class CCD {
		public enum CCDResult
		{
			Processing,
			Success,
			Failure
		};
		
		/// <summary>
		/// Angles in degrees at or below this are too small to rotate for.
		/// </summary>
		private static float TrivialArcLength = 0.0001f;
		
		public static float CalcDistance (Transform a, Transform b, Quaternion angleA, Quaternion angleB, Transform tip, Vector3 Target)
		{
			// Writes both local rotations on the live transforms, so the pose stays changed after
			// the distance is read.
			a.localRotation = angleA;
			b.localRotation = angleB;
			return BranoRix.Utilities.MathUtilities.DistanceXZ(Target, tip.position);
		}
		
		//! Single step of the CCD Algorithm for one bone
		public static CCDResult IterateStep(List<Transform> Bones, Dictionary<Transform, IKConstraint> Constraints, Vector3 Target, int bone)
		{
			float currDist = (Target - Bones[Bones.Count-1].position).magnitude;
			// The last listed bone is the end effector; once it is within 0.1 units of the target
			// the chain is done and nothing turns.
			if( currDist < 0.1f)
			{
				return CCDResult.Success;
			}
			bool step = false;

			Transform cBone = Bones[bone];
			Transform eff = Bones[Bones.Count - 1];

			Vector3 p1 = eff.position - cBone.position;
			float d1 = p1.magnitude;
			
			Vector3 p2 = Target - cBone.position;
			float d2 = p2.magnitude;
			
			p2.Normalize();
			p1.Normalize();
			
			IKConstraint cnstr = null;
			
			if (Constraints != null && Constraints.ContainsKey(cBone)){
				cnstr = Constraints[cBone];
			}
			
			Plane gPlane ;
			Vector3 normalOfPlane = Vector3.zero ;
			if (cnstr)
				normalOfPlane = cBone.TransformDirection(cnstr.LocalGreenAxis);
			else
				normalOfPlane = cBone.transform.up;
			gPlane = new Plane(normalOfPlane, cBone.transform.position); 
			
			// Compute projections over bone-electedBone plane
			Vector3 projTarget = p2 -   Vector3.Dot(p2,gPlane.normal)*gPlane.normal;
			Vector3 projBone = p1 - Vector3.Dot(p1,gPlane.normal) * gPlane.normal;
			
			projTarget.Normalize();
			projBone.Normalize();
			
			float ag = Vector3.Dot(projBone, projTarget);
			// Float error can push the dot product just past ±1, where Acos gives NaN.
			ag = Mathf.Clamp(ag, -1, 1);
			
			float angGreen = Mathf.Acos( ag )*Mathf.Rad2Deg;
			
			if(angGreen > TrivialArcLength)
			{
				// The cross product's sign along the axis picks the turn direction, so a 90 degree
				// gap whose cross points along the normal becomes +90.
				float signo = Vector3.Dot(normalOfPlane, Vector3.Cross(projBone, projTarget));
				
				// Compute rotation with respect to the axis
				// We have to deal with constraint at this moment
				Quaternion q = Quaternion.identity;
				if (null != cnstr) {
					q = cnstr.ConstraintedRotationAroundAxis(angGreen * (signo > 0.0f ? 1 : -1), IKConstraint.Axis.Green);
				}
				else
					q =  Quaternion.AngleAxis(angGreen * (signo > 0.0f ? 1 : -1), normalOfPlane);
				// Multiplying on the left applies q in world space and moves everything under the
				// bone, so the effector vectors must be rebuilt before the red pass.
				cBone.rotation = q * cBone.rotation;
				step = true;
			}
			
			// Recompute for next step
			p1 = eff.position - cBone.position;
			d1 = p1.magnitude;
			p2 = Target - cBone.position;
			d2 = p2.magnitude;
			
			p2.Normalize();
			p1.Normalize();
			
			Plane rPlane ;
			normalOfPlane = Vector3.zero;
			if (cnstr)
				normalOfPlane = cBone.TransformDirection(cnstr.LocalRedAxis);
			else
				normalOfPlane = cBone.transform.right;
			rPlane = new Plane(normalOfPlane, cBone.transform.position); 
			// Compute projections over bone-electedBone plane
			Vector3 pt = p2 -   Vector3.Dot(p2,rPlane.normal)*rPlane.normal;
			Vector3 pb = p1 - Vector3.Dot(p1,rPlane.normal) * rPlane.normal;
			
			pt.Normalize();
			pb.Normalize();
			float a = Vector3.Dot(pb, pt);
			a = Mathf.Clamp(a, -1, 1);
			
			float angRed = Mathf.Acos( a )*Mathf.Rad2Deg;
			
			if(angRed > TrivialArcLength)
			{
				float signo = Vector3.Dot(normalOfPlane, Vector3.Cross(pb, pt));
				// Compute rotation with respect to the axis
				// We have to deal with constraint at this moment
				Quaternion q = Quaternion.identity;
				if (null != cnstr) {
					q = cnstr.ConstraintedRotationAroundAxis(angRed * (signo > 0.0f ? 1 : -1), IKConstraint.Axis.Red);
				}
				else
					q = Quaternion.AngleAxis(angRed * (signo > 0.0f ? 1 : -1), normalOfPlane);
				cBone.rotation = q * cBone.rotation;
				step = true;
			}
			
			// Check for current distance
			currDist = (Target - Bones[Bones.Count-1].position).magnitude;
			if( currDist < 0.1f)
			{
				return CCDResult.Success;
			}
			
			// Processing means at least one axis turned; Failure means neither angle passed the
			// threshold while the target is still out of reach.
			if (step)
			{
				return CCDResult.Processing;
			}
			
			return CCDResult.Failure;
		}
	}

    public class InverseKinematics : MonoBehaviour {
		public List<Transform> Bones = new List<Transform>();
		public Transform Target;
		public bool Active;
		public bool NextStep;
		private int currentBone = -1;
		
		protected Dictionary<Transform, IKConstraint> cachedContraints = new Dictionary<Transform, IKConstraint>();
		
		void Awake()
		{
			for (int i = 0; i < Bones.Count; i++) {
				IKConstraint cnstr = Bones[i].GetComponent<IKConstraint>();
				if (null != cnstr) {
					cachedContraints.Add(Bones[i], cnstr);
				}
			}
			
			// Starts at the bone just before the effector, so the list needs at least two bones.
			currentBone = Bones.Count - 2;
		}
		
		#region Monobehavior overriden methods
		void LateUpdate ()
		{
			Calc();
		}
		#endregion
		private void Calc() {
			int iteration = 0, maxIterations = 1;
			if (NextStep)
			{
				NextStep = false;
				for(iteration = 0; iteration < maxIterations; iteration++)
				{
					CCD.CCDResult result = CCD.IterateStep(Bones, cachedContraints, Target.position, currentBone);
					switch (result)
					{
					case CCD.CCDResult.Failure:
						Logger.Log(Logger.Channel.Dralator, "No solution in "+iteration);
						break;
					case CCD.CCDResult.Processing:
						iteration++;
						continue;
					case CCD.CCDResult.Success:
						Logger.Log(Logger.Channel.Dralator, "Success in "+iteration);
						// Success returns before the index moves, so the next step works on the
						// same bone.
						return;
					}
				}
				
				currentBone--;
				if (currentBone < 0)
					currentBone = Bones.Count - 2;
			}

			Logger.Log(Logger.Channel.Dralator, "Ran Max Iterations");
		}
	}
}
