/*
 * Moves one fired object across the x/z ground at height h_, one step per Update call. The
 * constructor gives it a horizontal velocity of length speed_, aimed at where the target stood
 * when fired or straight along x by toDir. Update first saves the old position into the q fields,
 * then lands or bounces the object by its model's type_ before the plain move.
 */
using bririlin.unity.m3d4.util3d;
using main;
using UnityEngine;

namespace battle{
	public class Flight {			//	飛んでいる物(弾、擬人化など)

		public const float G = 0.25f;
		public Fighter shooter_;		//	飛ばした人
		public int modelId_;			//	飛んでいる物の識別
		public float x_;
		public float z_;
		public float h_;
		public float vx_;
		public float vh_;
		public float vz_;
		public int toDir_;
		public int mode_;				//	0=飛行中,1=帰る,2=着地(消滅)
		public int frame_;
		public Fighter target_;		//	当てたい人
		public int offense_;			//	殺傷
		public bool critical_;		//	会心フラグ
		public float speed_;			//	飛ぶ速度

		public float qx_;
		public float qz_;
		public float qh_;
		public float sx_;		//	射撃位置
		public float sh_;
		public float sz_;
		public float targetDistance_;		//	ターゲットへの距離
		
		public float targetX_;		//	ターゲット射撃時点座標
		public float targetZ_;
		
		public float gravity_;			//	重力（自由落下の速度 H/F)
		
		public bool collision_;		//	当たり判定済みなら真
		public int bound_;
		
		public bool track_;		//	追跡ならtrue、点未指定ならfalse

		/// <summary>
		/// Falls back to the per-model speed_ from the shared flight data.
		/// </summary>
		public Flight(Fighter shooter, int modelId, float x, float z, float h, int toDir, Fighter target, int offense, bool critical) : this(shooter, modelId, x, z, h, toDir, target, offense, critical, AppData.GetInstance().flightData_[modelId].speed_){
		}
		public Flight(Fighter shooter, int modelId, float x, float z, float h, int toDir, Fighter target, int offense, bool critical, float speed) {		//	発射時
			shooter_ = shooter;
			modelId_ = modelId;
			x_ = qx_ = sx_ = x;
			z_ = qz_ = sz_ = z;
			h_ = qh_ = sh_ = h;
			toDir_ = toDir;
			target_ = target;
			offense_ = offense;
			critical_ = critical;
			speed_ = speed;
			// Without a target the flight runs only along x, e.g. toDir 1 and speed 3 gives vx_ 3,
			// vz_ 0.
			vx_ = toDir == 1? 1: -1;		//	足が速く左右にシフトする動きは表せない
			
			//	いく方向だけを決める。
			if(target_ != null) {
				targetX_ = target_.x_;
				targetZ_ = target_.z_;
				// The offset is normalised, then scaled by speed_: from (0,0) to a target at
				// (3,4), r is 5 and the direction is (0.6, 0.8).
				vx_ = targetX_ - x_;
				vz_ = targetZ_ - z_;
				float r = FastMath.Sqrt(vx_*vx_ + vz_*vz_);
				vx_ /= r;
				vz_ /= r;
				targetDistance_ = r;
			}
			vx_ *= speed_;
			vz_ *= speed_;
			
			track_ = true;
		}
		
		public void Update() {					//	更新

			AppData apdat = AppData.GetInstance();
			data.FlightData dat = apdat.flightData_[modelId_];

			qx_ = x_;
			qz_ = z_;
			qh_ = h_;			

			//	武器：進む
			if(dat.type_ == 0  &&  mode_ == 0) {	//弾丸							土を上げている飛行体
				float hh = 0;
				if(h_ + vh_ <= hh) {							//	ぶつかり時点
					// This is the share of the step taken before touching ground, e.g. h_ 2 and
					// vh_ -4 gives 0.5. The frame still reaches the plain move, now with zero
					// velocity.
					float f = h_ / FastMath.Abs(vh_);
					x_ += vx_ * f;
					z_ += vz_ * f;
					h_ = hh;
					mode_ = 2;			//	着弾
					frame_ = 0;
					gravity_ = 0;
					vx_ = vz_ = vh_ = 0;
				}
			}
			
			if(dat.type_ == 4  &&  mode_ == 0) {		//	事故弾（バウンドして跳ねる）				//	土を上げない飛行体(ブーメランなど)
				if(frame_ >= 40) {		//	条件ON-OFFを見て、停止。
					mode_ = 1;
					frame_ = 160;
				}
				float hh = 0;
				if(h_ + vh_ <= hh) {							//	ぶつかり時点
					float f = h_ / FastMath.Abs(vh_);
					x_ += vx_ * f;
					z_ += vz_ * f;
					h_ += vh_ * f;
					f = 1 - f;
					
					// Past the impact point the rest of the step uses damped velocity, so vh_ -5
					// becomes 1.5 upward. From the fourth ground hit all motion stops, and the
					// return skips the plain move.
					vx_ *= 0.6f;
					vz_ *= 0.6f;
					vh_ *= -0.3f;
					if(bound_ >= 3) {			//	バウンドしたあとは地面を走る
						vh_ = gravity_ = 0;
						vx_ = vz_ = 0;
					}

					x_ += vx_ * f;
					z_ += vz_ * f;
					h_ += vh_ * f;
					if(h_ < hh + 0.1f)
						h_ = hh + 0.1f;
					frame_ ++;
					bound_ ++;
					return;
				}
			}

			
				x_ += vx_;
				z_ += vz_;
				h_ += vh_;
				if(gravity_ != 0)
					vh_ -= gravity_;				//　土が自由落下

			
			frame_ ++;
			
		}
	}
}
