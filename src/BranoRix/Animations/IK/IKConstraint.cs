using UnityEngine;

namespace BranoRix.Animations.IK {
	/// <summary>
	/// Per-joint angle limits for one bone, in degrees, about two local axes: red and green. Blue
	/// is their cross product and has no limits of its own.
	/// </summary>
	public class IKConstraint : MonoBehaviour {

		public float RedRotationMax;		// Maximum rotation availble for red axis
		public float RedRotationMin;		// Minimum rotation availble for red axis
		public float GreenRotationMax;		// Maximum rotation availble for green axis
		public float GreenRotationMin;		// Minimum rotation availble for green axis	
		
		public Vector3 LocalRedAxis = Vector3.right;
		public Vector3 LocalGreenAxis = Vector3.up;
		
		public enum Axis
		{
			Red, Green, Blue
		};
		
		private Quaternion defaultOrientation = Quaternion.identity;

		public IKConstraint()
		{
		}
		
		/// <summary>
		/// Caches the local rotation at load, so every limit below is measured from the pose the
		/// bone had then, not from the identity rotation.
		/// </summary>
		void Awake()
		{
			// Cache original orientation
			defaultOrientation = transform.localRotation;
		}
		
		/// <summary>
		/// Returns the rotation to apply for a requested step of angle degrees about the red or
		/// green axis, cut so that the bone's total swing stays inside min..max. Any axis other
		/// than Green, Blue included, uses the red axis and red limits.
		/// </summary>
		public Quaternion ConstraintedRotationAroundAxis(float angle, Axis axis)
		{
			// The two axes are normalized on every call, so the inspector values need not be unit
			// length. They should not be parallel, or blue is a zero vector.
			Vector3 redAxis = LocalRedAxis.normalized;
			Vector3 greenAxis = LocalGreenAxis.normalized;
			Vector3 blueAxis = Vector3.Cross(redAxis,greenAxis);
			
			Vector3 rotAxis = Vector3.zero;
			float max = 0.0f;
			float min = 0.0f;
			
			if(axis == Axis.Green)
			{
				rotAxis = transform.TransformDirection(greenAxis);
				max = GreenRotationMax;
				min = GreenRotationMin;
			}
			else
			{
				rotAxis = transform.TransformDirection(redAxis);
				max = RedRotationMax;
				min = RedRotationMin;
			}
			
			// Compute initial vector for blue axis
			Vector3 iniVec = transform.parent.TransformDirection(defaultOrientation*blueAxis);
			
			// Compute current vector for blue axis
			Vector3 curVec = transform.TransformDirection(blueAxis);
			
			// Do nothing
			if(Mathf.Approximately(Vector3.Dot (iniVec,curVec), 1.0f))
				return Quaternion.AngleAxis(Mathf.Clamp( angle, min, max ),rotAxis);
			
			// Plane to find axis rotation
			Plane planeStep = new Plane(rotAxis,transform.position);
			
			// Compute vectors for current step
			Vector3 p1 = iniVec - Vector3.Dot(iniVec,planeStep.normal)*planeStep.normal;
			p1.Normalize();				
			Vector3 p2 = curVec - Vector3.Dot(curVec,planeStep.normal)*planeStep.normal;
			p2.Normalize();				
			float aCurStep = Vector3.Dot(p2, p1);
			aCurStep = Mathf.Clamp(aCurStep, -1f, 1f);
			// In case the angles are the same do nothing
			if(!Mathf.Approximately(aCurStep, 1.0f))
			{
				float angCurStep = Mathf.Acos( aCurStep ) * Mathf.Rad2Deg;
				float signo = Vector3.Dot(rotAxis, Vector3.Cross(p1,p2));
				// Positive angle (rot left) or negative angle (rot right)
				angCurStep *= (signo > 0.0f) ? 1.0f : -1.0f;
				
				// The swing already made plus the requested step. For example, 20 already made, a
				// 30 request and a max of 40 give 50, so only 40 - 20 = 20 is returned.
				float limitAngle = angle + angCurStep; 
				// Correct axis rotation to meet constraints	
				if(limitAngle >= max)
				{
					Logger.Log(Logger.Channel.Dralator, "Current Angle for axis "+axis+" is "+angCurStep.ToString("0.0000")+" limit is "+min.ToString("0.0000")+" "+max.ToString("0.0000")+"Adding rotation "+(max-angCurStep));
					return Quaternion.AngleAxis((max-angCurStep),rotAxis);
				}
				else if(limitAngle <= min)
				{
					Logger.Log(Logger.Channel.Dralator, "Current Angle for axis "+axis+" is "+angCurStep.ToString("0.0000")+" limit is "+min.ToString("0.0000")+" "+max.ToString("0.0000")+"Adding rotation "+(min-angCurStep));
					return Quaternion.AngleAxis((min-angCurStep),rotAxis);
				}
				else
					return Quaternion.AngleAxis(angle,rotAxis);
			}
		
			// Reached when the projected swing is about zero while blue has still moved off its
			// rest direction (about the other axis only), so the request is clamped as from rest.
			return Quaternion.AngleAxis(Mathf.Clamp( angle, min, max ),rotAxis);
		}
		
		/// <summary>
		/// Unlike the method above, this does not cut the rotation. It returns it whole when the
		/// resulting blue direction is within both limits, and identity as soon as either limit is
		/// passed.
		/// </summary>
		public Quaternion ApplyConstraint(Quaternion rotation)
		{
			// Get current orientation
			Quaternion currentQ = rotation * transform.rotation;

			Vector3 redAxis = LocalRedAxis.normalized;
			Vector3 greenAxis = LocalGreenAxis.normalized;
			Vector3 blueAxis = Vector3.Cross(redAxis,greenAxis);
			
			Vector3 iniRedVec = transform.parent.TransformDirection(defaultOrientation*redAxis);
			Vector3 iniGreenVec = transform.parent.TransformDirection(defaultOrientation*greenAxis);
			Vector3 iniBlueVec = transform.parent.TransformDirection(defaultOrientation*blueAxis);

			Vector3 curVec = currentQ * blueAxis;

			// Do nothing
			if(Mathf.Approximately(Vector3.Dot(iniBlueVec,curVec), 1.0f))
				return rotation;
			
			// Plane to find axis rotation
			Plane planeRedStep = new Plane(iniRedVec,transform.position);
			
			// Compute vectors for red rotation
			Vector3 p1 = curVec - Vector3.Dot(curVec,planeRedStep.normal)*planeRedStep.normal;
			p1.Normalize();				
			
			float aCurStep = Vector3.Dot(p1, iniBlueVec);
			aCurStep = Mathf.Clamp(aCurStep, -1f, 1f);
			// In case the angles are the same do nothing
			if(!Mathf.Approximately(aCurStep, 1.0f))
			{
				float angCurStep = Mathf.Acos( aCurStep ) * Mathf.Rad2Deg;
				float signo = Vector3.Dot(iniRedVec, Vector3.Cross(iniBlueVec,p1));
				// Positive angle (rot left) or negative angle (rot right)
				angCurStep *= (signo > 0.0f) ? 1.0f : -1.0f;
				if(angCurStep > RedRotationMax)
				{ // Clamp in high
					// Out of range rejects the whole rotation instead of clamping it, whatever the
					// comment beside it says.
					return Quaternion.identity;
				}
				if(angCurStep < RedRotationMin)
				{ // Clamp in low
					return Quaternion.identity;
				}
			}
			
			// Plane to find axis rotation
			Plane planeGreenStep = new Plane(iniGreenVec,transform.position);
			
			// Compute vectors for green rotation
			Vector3 p2 = curVec - Vector3.Dot(curVec,planeGreenStep.normal)*planeGreenStep.normal;
			p2.Normalize();				
			
			float bCurStep = Vector3.Dot(p2, iniBlueVec);
			bCurStep = Mathf.Clamp(bCurStep, -1f, 1f);
			// In case the angles are the same do nothing
			if(!Mathf.Approximately(bCurStep, 1.0f))
			{
				float angCurStep = Mathf.Acos( bCurStep ) * Mathf.Rad2Deg;
				float signo = Vector3.Dot(iniGreenVec, Vector3.Cross(iniBlueVec,p2));
				// Positive angle (rot left) or negative angle (rot right)
				angCurStep *= (signo > 0.0f) ? 1.0f : -1.0f;
				if(angCurStep > GreenRotationMax)
				{ // Clamp in high
					return Quaternion.identity;
				}
				if(angCurStep < GreenRotationMin)
				{ // Clamp in low
					return Quaternion.identity;
				}
			}
			
			return rotation;
		}
		
		/// <summary>
		/// Draws the limit axes in the editor at 0.2 units, red, green and blue, so they can be set
		/// against the bone.
		/// </summary>
		void OnDrawGizmosSelected ()
		{
			Vector3 redAxis = transform.TransformDirection(LocalRedAxis.normalized);
			Vector3 greenAxis = transform.TransformDirection(LocalGreenAxis.normalized);
			Vector3 blueAxis = Vector3.Cross(redAxis,greenAxis);
			
			Gizmos.color = Color.red;
			Gizmos.DrawRay(transform.position, redAxis * 0.2f);
			Gizmos.color = Color.green;
			Gizmos.DrawRay(transform.position, greenAxis * 0.2f);
			Gizmos.color = Color.blue;
			Gizmos.DrawRay(transform.position, blueAxis * 0.2f);
		}
	}
}
