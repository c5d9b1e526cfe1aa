using UnityEngine;
using System;

namespace Library.Common
{
	/// <summary>
	/// 수학 계산 클래스
	/// </summary>
	class cMath
	{
		#region Constant

		/// <summary>
		/// π / 2
		/// </summary>
		public const float PI_HALF = (Mathf.PI * 2 / 4);

		/// <summary>
		/// π * 2
		/// </summary>
		public const float PI_TWO = (Mathf.PI * 2);
		#endregion

		#region Public
		/// <summary>
		/// 라디안 정규화
		/// </summary>
		/// <param name="radian">라디안</param>
		/// <returns>(0 ~ 2π)</returns>
		public static float GetNormalRadian(float radian)
		{
			// Only values outside [0, 2π) are touched. Example: -π/2 gives q = 0, stays -π/2, then
			// becomes 2π - π/2 = 3π/2.
			if (radian < 0 || radian >= PI_TWO)
			{
				// The cast truncates toward zero, so the subtraction keeps the sign of the input.
				// That is why a negative remainder still needs the wrap on the next lines.
				int q = (int)(radian / PI_TWO);
				radian -= q * PI_TWO;
				if (radian < 0) radian = PI_TWO + radian;
			}
			return radian;
		}
        /// <summary>
        /// 라디안 차이 계산
        /// </summary>
        /// <param name="radian1">첫 번째 라디안</param>
        /// <param name="radian2">두 번째 라디안</param>
        /// <returns></returns>
        public static float GetRadianDifferece(float radian1, float radian2)
        {
            float radian = 0f;
            // Both angles are normalized first, so the raw difference lies in (-2π, 2π).
            radian = GetNormalRadian(radian1) - GetNormalRadian(radian2);
            float radian_abs = Math.Abs(radian);
            // A gap of more than π is shorter the other way round. Example: 350° - 10° = 340°,
            // which becomes -20° here and keeps the sign of the raw difference, giving -20°.
            if (radian_abs > Mathf.PI)
            {
                radian_abs = -(cMath.PI_TWO - radian_abs);
            }
            return (radian >= 0) ? radian_abs : -radian_abs;
        }
		/// <summary>
		/// 회전 행렬로 벡터 회전
		/// </summary>
		/// <param name="left">회전을 입힐 벡터</param>
		/// <param name="right">회전 행렬</param>
		public static void MultiplyVector3(ref Vector3 left, Matrix4x4 right)
		{
			// The components are copied first because each output line reads all three originals.
			// Only the 3x3 part is used, so translation is ignored.
			float x = left.x, y = left.y, z = left.z;
			left.x = right.m00 * x + right.m01 * y + right.m02 * z;
			left.y = right.m10 * x + right.m11 * y + right.m12 * z;
			left.z = right.m20 * x + right.m21 * y + right.m22 * z;
		}
		/// <summary>
		/// 법선벡터 사이 구면선형보간
		/// Slerp
		/// </summary>
		/// <param name="start"></param>
		/// <param name="end"></param>
		/// <param name="t"></param>
		/// <returns></returns>
		public static Vector3 SlerpVector3(Vector3 start, Vector3 end, float t)
		{
			//두 벡터가 같으면
			if (start == end) return start;

			// The unnormalized inputs are kept, so the blend interpolates the original lengths
			// while the angle comes from the unit vectors.
			Vector3 copy_start = start;
			Vector3 copy_end = end;

			//크기 1로 정규화
			if (start.magnitude != 0) start.Normalize();
			if (end.magnitude != 0) end.Normalize();

			//두 벡터가 같으면
			if (start == end) return copy_start;

			// The dot product of two unit vectors gives the angle between them. Float error can
			// push it just past ±1, so it is clamped for Acos.
			float t1 = (float)Math.Acos(Mathf.Clamp(Vector3.Dot(start, end), -1f, 1f));
			float base_t = (float)Math.Sin(t1);
			// Nearly parallel or opposite vectors give a sine near zero: they are blended linearly.
			if (Math.Abs(base_t) < 1e-5f) return copy_start + (copy_end - copy_start) * t;
			float beta1 = (float)Math.Sin(t1 * (1 - t));
			float beta2 = (float)Math.Sin(t1 * t);

			Vector3 result = (beta1 * copy_start + beta2 * copy_end) / base_t;
			return result;
		}
		/// <summary>
		/// 각 JO를 구하는 함수
		/// </summary>
		/// <param name="at">기준 벡터</param>
		/// <param name="target">목표 벡터</param>
		/// <param name="bRadian">라디안/각도</param>
		/// <returns></returns>
		public static float GetAngle(Vector2 at, Vector2 target, bool bRadian)
		{
			Vector2 dirc = target - at; //방향벡터

			// A zero direction would make the Acos argument below 0/0, so a zero angle is returned
			// instead.
			if (dirc.magnitude == 0)
				return 0.0f;

			// Acos only covers 0–180°. The y-sign check that follows extends the result to 0–360°,
			// measured counter-clockwise from +x.
			float nangle = (float)Math.Acos(dirc.x / (Math.Sqrt(dirc.x * dirc.x + dirc.y * dirc.y)));
			nangle *= Mathf.Rad2Deg;

			if (dirc.y < 0)
				nangle = 360 - nangle;

			if (bRadian)
				nangle *= Mathf.Deg2Rad;

			return nangle;
		}
		/// <summary>
		/// 주어진 원의 방정식에서 주어진 방향 위의 점 중 타원 위에 놓인 점을 구하는 함수
		/// </summary>
		/// <param name="vec">방향 벡터</param>
		/// <param name="ellipse">타원</param>
		public static Vector2 GetEllipsePoint(Vector2 vec, Vector2 ellipse)
		{
			// Scales the direction so the returned point satisfies (x/a)² + (y/b)² = 1 for the
			// semi-axes in ellipse. A zero vec gives 0/0.
			float radian1 = (float)Math.Sqrt((Math.Pow(vec.x * ellipse.x, 2) + Math.Pow(vec.y * ellipse.y, 2)));
			return new Vector2((float)(vec.x * Math.Pow(ellipse.x, 2) / radian1), (float)(vec.y * Math.Pow(ellipse.y, 2) / radian1));
		}
		/// <summary>
		/// 접선벡터를 구하는 함수
		/// </summary>
		/// <param name="normal">법선</param>
		/// <param name="binormal">종법선</param>
		public static Vector3 GetTangent(Vector3 normal, Vector3 binormal)
		{
			// If normal and binormal are parallel the cross product is zero, and Normalize leaves
			// it zero.
			Vector3 result = Vector3.Cross(normal, binormal);
			result.Normalize();
			return result;
		}
		/// <summary>
		/// 퀵솔트
		/// </summary>
		/// <param name="num">값</param>
		/// <param name="type">정렬 순서</param>
		/// <returns>인덱스 리스트</returns>
		public static int[] QuickSort(ref int[] num, eOrderType type)
		{
			// result starts as the identity permutation. The sort swaps it in step with num, so
			// result[k] ends as the original index of the k-th sorted value. num itself is sorted
			// in place.
			int[] result = new int[num.Length];
			for (int i = 0; i < result.Length; i++)
				result[i] = i;

			QSort(ref num, ref result, 0, num.Length - 1, type);
			return result;
		}
		/// <summary>
		/// 정렬
		/// </summary>
		/// <param name="n">숫자</param> 
		/// <param name="no">정렬되기 전 인덱스</param>
		/// <param name="i">시작 시점</param>
		/// <param name="j">끝 시점</param>
		private static void QSort(ref int[] n, ref int[] no, int i, int j, eOrderType type)
		{
			// Finds the first value after ii that differs from nn[ii] and picks the larger of the
			// two as pivot. It returns -1 when the whole range is equal, which ends recursion for
			// that range.
			delPivot pivot = (nn, ii, jj) =>
			{ // i보다 큰 수가 있으면 i 를 pivot 으로 설정
				int k;
				for (k = ii + 1; k <= jj && nn[ii] == nn[k]; k++) ;
				if (k > jj) return -1;
				if (nn[ii] >= nn[k]) return ii;
				else return k;
			};

			// The partition delegate is built once and cached in a static field. The pivot lambda
			// is rebuilt on every call.
			if (partition == null) 
				partition = delegate(ref int[] nn, ref int[] a, int ii, int jj, int xx, eOrderType ttype)
				{
					int l = ii;
					for (int r = jj; l <= r; l++, r--) {
						switch (ttype) 
						{
							// Ascending sends values < pivot to the left and values >= pivot to
							// the right. Descending below does the reverse, using the same split.
							case eOrderType.Ascending: for (; l <= jj && nn[l] < xx; l++) ; for (; r >= ii && nn[r] >= xx; r--) ; break;
							case eOrderType.Descending: for (; l <= jj && nn[l] >= xx; l++) ; for (; r >= ii && nn[r] < xx; r--) ; break;
						}
						if (l > r) break;

						// The index array is swapped together with the values so the permutation
						// stays aligned.
						int temp = a[l];
						a[l] = a[r];
						a[r] = temp;

						temp = nn[l];
						nn[l] = nn[r];
						nn[r] = temp;
					}
					return l;
				};

			// A single-element range is already sorted. For an empty input, j is -1 and i is 0, so
			// this check does not apply.
			if (i == j) return;

			int p = pivot(n, i, j);
			if (p != -1)
			{
				int k = partition(ref n, ref no, i, j, n[p], type);
				
				// Because the pivot is the larger of two distinct values, both sides are
				// non-empty, which keeps the recursion shrinking.
				QSort(ref n, ref no, i, k - 1, type);
				QSort(ref n, ref no, k, j, type);
			}
		}

		/// <summary>
		/// 삼 차 베지어 곡선
		/// </summary>
		/// <param name="start">시작 값</param>
		/// <param name="end">종료 값</param>
		/// <param name="amount">0 ~ 1</param>
		/// <param name="coefficient">보간 계수</param>
		/// <param name="offset">보간 위치</param>
		/// <param name="accelerate">가속/감속</param>
		/// <returns></returns>
		public static float Bezier3(float start, float end, float amount, float coefficient, float offset, bool accelerate)
		{
			if (amount > 1.0f)
				amount = 1.0f;
			else if (amount < 0.0f)
				amount = 0.0f;

			if (offset > 1.0f)
				offset = 1.0f;
			else if (offset < 0.0f)
				offset = 0.0f;

			float diff = end - start;
			// The control point sits at offset along start→end and is pushed by
			// coefficient·|diff|. The two coordinates are swapped to choose acceleration or
			// deceleration, and only y is returned.
			float center = start + offset * (diff);

			float point1 = center + (1 - offset) * Math.Abs(diff) * coefficient;
			float point2 = center - offset * Math.Abs(diff) * coefficient;
			Vector2 point = new Vector2(point1, point2);
			if(accelerate == false) point = new Vector2(point2, point1);

			// Quadratic Bézier: (1-t)²·start + 2t(1-t)·P + t²·end. Example: start 0, end 10,
			// offset 0.5, coefficient 0, t 0.5 gives 5.
			return ((new Vector2(start, start) * Mathf.Pow((1 - amount), 2)) + (2 * point * amount * (1 - amount)) + (new Vector2(end, end) * Mathf.Pow(amount, 2))).y;
		}
		/// <summary>
		/// 사 차 베지어 곡선
		/// </summary>
		/// <param name="start">시작 값</param>
		/// <param name="end">종료 값</param>
		/// <param name="amount">0 ~ 1</param>
		/// <param name="coefficient">보간 계수</param>
		/// <param name="offset1">보간 위치1</param>
		/// <param name="offset2">보간 위치2</param>
		/// <param name="accelerate1">가속/감속 1</param>
		/// <param name="accelerate2">가속/감속 2</param>
		/// <returns></returns>
		public static float Bezier4(float start, float end, float amount, float coefficient, float offset1, float offset2, bool accelerate1, bool accelerate2)
		{
			if (amount > 1.0f)
				amount = 1.0f;
			else if (amount < 0.0f)
				amount = 0.0f;

			if (offset1 > 1.0f)
				offset1 = 1.0f;
			else if (offset1 < 0.0f)
				offset1 = 0.0f;

			if (offset2 > 1.0f)
				offset2 = 1.0f;
			else if (offset2 < 0.0f)
				offset2 = 0.0f;

			float point1 = start + offset1 * (end - start) + ((offset2 - offset1) / 2) * (end - start) * coefficient;
			float point2 = start + offset1 * (end - start) - (offset1 * (end - start)) * coefficient;
			float point3 = start + offset2 * (end - start) + ((1 - offset2) * (end - start)) * coefficient;
			float point4 = start + offset2 * (end - start) - ((offset2 - offset1) / 2) * (end - start) * coefficient;

			Vector2 point_1 = new Vector2(point1, point2);
			Vector2 point_2 = new Vector2(point3, point4);
			if (accelerate1 == false) point_1 = new Vector2(point2, point1);
			if (accelerate2 == false) point_2 = new Vector2(point4, point3);

			// Cubic Bézier with two control points. Only the y components, chosen by the
			// accelerate flags, affect the result.
			return ((new Vector2(start, start) * Mathf.Pow((1 - amount), 3)) + (3 * point_1 *  amount * (float)Math.Pow((1 - amount), 2)) + (3 * point_2 * (float)Math.Pow(amount, 2) * (1 - amount)) + (new Vector2(end, end) * Mathf.Pow(amount, 3))).y;
		}
		/// <summary>
		/// 시야각 안 인가
		/// </summary>
		/// <param name="at">기준</param>
		/// <param name="target">목표</param>
		/// <param name="forward">기준 방향</param>
		/// <param name="visualAngle">시야각</param>
		/// <param name="angle">위치방향의 길이</param>
		/// <returns></returns>
		public static bool CheckVisual(Vector3 at, Vector3 target, Vector3 forward, float visualAngle, out float angle)
		{
			//각도 최대 180
			while (visualAngle < 0) visualAngle += 180;
			while (visualAngle > 180) visualAngle -= 180;
			angle = 0;

			Vector3 l_dirc = target - at;
			l_dirc.y = 0;

			//방향 판정 불가 -> 타겟이 2D 평면상에서 중심점과 일치하는 경우
			if (l_dirc.magnitude == 0)
				return false;

			//크기 1로 정규화
			l_dirc.Normalize();
			// Vector3.Angle is unsigned (0–180). The sign is applied next from the cross product
			// with at, a position rather than forward, and the final check uses only the absolute
			// value.
			angle = Vector3.Angle(forward, l_dirc);

			// visualAngle is the full cone width, so half of it is compared against the absolute
			// angle. Height is ignored because y was zeroed.
			if (Vector3.Cross(l_dirc, at).y > 0)
				angle *= -1;

			//각도 적용
			return (Mathf.Abs(angle) <= (visualAngle * 0.5f));
		}
		#endregion
		#region structure_like_figure_operation

		/// <summary>
		/// float saturate(float value)
		///		Returns: value를 [0, 1] 구간으로 클램프 한 결괏값 반환
		///		Description: saturate(x)는 clamp(x,0,1)와 같다.
		///		Remarks: 대 비용 : 0
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static float Saturate(float value)
		{
			return (value < 0) ? 0 : (value > 1) ? 1 : value;
		}
		/// <summary>
		/// bool step(float v1, float v2)
		///		Returns: v1 >= v2 이면 true를, v1 < v2 이면 false를 반환
		///		Description: step 함수는 공식 문서의 폭 구간을 참고.
		///		Remarks: 대 비용 : 1
		/// </summary>
		/// <param name="v1"></param>
		/// <param name="v2"></param>
		/// <returns></returns>
		public static bool Step(float v1, float v2)
		{
			return v1 >= v2;
		}
		/// <summary>
		///	float ldexp(float value, float exp)
		///		Returns: value * ( 2 ^ exp )
		///		Remarks: 대 비용 : 1
		/// </summary>
		/// <param name="value"></param>
		/// <param name="exp"></param>
		/// <returns></returns>
		public static float Ldexp(float value, float exp)
		{
			return value * Mathf.Pow(2, exp);
		}
		/// <summary>
		/// int modf(float value, out int ip)
		///		Returns: 소수점 이하 값
		///		Description: 7.90032863616943636201246_0f를 변환할 수 있는 최대의 정수는 7이고 이것이 ip에 할당된다.
		///		소수점 이하 값은 modf의 계산 결과로 반환된다.
		///		Remarks: 대 비용 : 1
		/// </summary>
		/// <param name="value"></param>
		/// <param name="ip"></param>
		/// <returns></returns>
		public static float Modf(float value, out int ip)
		{
			ip = (int)value;
			return value - ip;
		}
		/// <summary>
		/// bool any(x)
		///		Returns: 인수의 요소 중 하나라도 0외의 요소가 있으면 true, 모두 0이면 false
		///		Description: 블록문 및 조건 연산자(?:)에 값이 ture인 벡터로 평가되는 배열, 구조체, 행렬, 벡터으로 식의 값을 평가할 수 있다.
		///		문을 평가하는 값이 배열, 구조체, 행렬, 벡터이 경우 모든 요소의 부울 값이 true 인 경우에만 true를 리턴 하는 컴파일러 주어진 버전의 경우 && (AND) 연산자를 사용하십시오.
		///		입력이 float 타입일 때 0의 판단은 모두 0 으로 떨어지는 경우만 아니라 
		///		uint와 float 타입의 데이터가 0 이외 값의 경우는 모두 true로 판단하고, 0인 경우에는 false로 판단한다.
		///		Remarks: 대 비용 : 1
		/// </summary>
		/// <param name="value2"></param>
		/// <param name="value4"></param>
		/// <returns></returns>
		public static bool Any(Vector2 value)
		{
			return (value.x != 0 || value.y != 0);
		}
		public static bool Any(Vector3 value)
		{
			return (value.x != 0 || value.y != 0 || value.z != 0);
		}
		public static bool Any(Vector4 value)
		{
			return (value.x != 0 || value.y != 0 || value.z != 0 || value.w != 0);
		}
		public static bool Any(Matrix4x4 value)
		{
			return (value.m00 != 0 || value.m01 != 0 || value.m02 != 0 || value.m03 != 0 ||
					value.m10 != 0 || value.m11 != 0 || value.m12 != 0 || value.m13 != 0 ||
					value.m20 != 0 || value.m21 != 0 || value.m22 != 0 || value.m23 != 0 ||
					value.m30 != 0 || value.m31 != 0 || value.m32 != 0 || value.m33 != 0);
		}
		public static bool Any(int value)
		{
			return (value == 0) ? false : true;
		}
		public static bool Any(float value)
		{
			return (value == 0) ? false : true;
		}
		public static bool Any(bool value)
		{
			return value;
		}
		/// <summary>
		/// bool all(x)
		///		Returns: 인수의 요소들이 모두 0외의 요소이면 true, 하나라도 0이 있으면 false
		///		Description: 블록문 및 조건 연산자(?:)에 값이 ture인 벡터로 평가되는 배열, 구조체, 행렬, 벡터으로 식의 값을 평가할 수 있다.
		///		문을 평가하는 값이 배열, 구조체, 행렬, 벡터이 경우 모든 요소의 부울 값이 true 인 경우에만 true를 리턴 하는 컴파일러 주어진 버전의 경우 && (AND) 연산자를 사용하십시오.
		///		입력이 float 타입일 때 0의 판단은 모두 0이 아닌 수 일 경우, uint와 float 타입의 데이터가 0 이외의 값일 경우는 모두 true로 판단하고, 0인 경우에는 false로 판단한다.
		///		Remarks: 대 비용 : 1
		/// </summary>
		/// <param name="value2"></param>
		/// <param name="value4"></param>
		/// <returns></returns>
		public static bool All(Vector2 value)
		{
			return (value.x != 0 && value.y != 0);
		}
		public static bool All(Vector3 value)
		{
			return (value.x != 0 && value.y != 0 && value.z != 0);
		}
		public static bool All(Vector4 value)
		{
			return (value.x != 0 && value.y != 0 && value.z != 0 && value.w != 0);
		}
		public static bool All(Matrix4x4 value)
		{
			return (value.m00 != 0 && value.m01 != 0 && value.m02 != 0 && value.m03 != 0 &&
					value.m10 != 0 && value.m11 != 0 && value.m12 != 0 && value.m13 != 0 &&
					value.m20 != 0 && value.m21 != 0 && value.m22 != 0 && value.m23 != 0 &&
					value.m30 != 0 && value.m31 != 0 && value.m32 != 0 && value.m33 != 0);
		}
		public static bool All(int value)
		{
			return (value == 0) ? false : true;
		}
		public static bool All(float value)
		{
			return (value == 0) ? false : true;
		}
		public static bool All(bool value)
		{
			return value;
		}
		/// <summary>
		/// int round(float value);
		///		Returns: 실수 값을 가장 가까운 정수 값으로 반올림한다.
		///		Description: 값이 "n.0000_0000_0000"인 경우에는 n, "n.1000_0000_0000" ~ "(n-1).9999_9999_9999"인 경우에는 n+1을 반환한다.
		///		Remarks: 대 비용 : 1
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static int Round(float value)
		{
			// Rounds half away from zero. Example: 2.5 gives 3, and -2.7 gives -3.
			return (int)((value - ((int)value) >= 0.5f) ? value + 1 : (value - ((int)value) <= -0.5f) ? value - 1 : value);
		}
		/// <summary>
		/// void sincos(float value, out float s, out float c);
		///		Returns: 하나 이상의 출력 매개 변수에 반환된다.
		///		Description: 라디언 값에서 sine(sin)과 cosine(cos)을 한번에 얻는다.
		///		Remarks: 대 비용 : 8
		/// </summary>
		/// <param name="value"></param>
		/// <param name="s"></param>
		/// <param name="c"></param>
		public static void Sincos(float value, out float s, out float c)
		{
			s = Mathf.Sin(value);
			c = Mathf.Cos(value);
		}
		#endregion
		#region Function
		/// <summary>
		/// 라디언으로 변환
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static float Radians(float value)
		{
			return value * Mathf.Deg2Rad;
		}
		/// <summary>
		/// 각도로 변환
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static float Degrees(float value)
		{
			return value * Mathf.Rad2Deg;
		}
		/// <summary>
		/// val 1과 2 사이에서 T값에 따른 선형보간
		/// </summary>
		/// <param name="value1"></param>
		/// <param name="value2"></param>
		/// <param name="t"></param>
		/// <returns></returns>
		public static Vector3 Lerp(Vector3 value1, Vector3 value2, float t)
		{
			// Weighting is reversed from Mathf.Lerp: t = 1 returns value1 and t = 0 returns
			// value2.
			return (value1 * t + value2 * (1 - t));
		}
		#endregion
		#region Delegate

		/// <summary>
		/// 섹터 기준 반환 함수
		/// </summary>
		/// <param name="num"></param>
		/// <param name="i"></param>
		/// <param name="j"></param>
		/// <returns></returns>
		private delegate int delPivot(int[] num, int i, int j);

		/// <summary>
		/// 정렬 함수
		/// </summary>
		/// <param name="num"></param>
		/// <param name="i"></param>
		/// <param name="j"></param>
		/// <returns></returns>
		private delegate int delPartition(ref int[] num, ref int[] no, int i, int j, int x, eOrderType type);

		/// <summary>
		/// Shared static cache, assigned on the first QSort call.
		/// </summary>
		private static delPartition partition;
		#endregion
	}
}
