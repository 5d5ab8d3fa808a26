namespace battle
{
	// A fighter's combat: status from its character and equipment, skills, the war commands and damage.
	public partial class Fighter
	{
		/// <summary>
		/// The hit lands on frame 6 of the 12, so ATTACK_HIT must stay within ATTACK_FRAMES or it
		/// never happens.
		/// </summary>
		public const int ATTACK_FRAMES = 12;	//	攻撃の長さ
		public const int ATTACK_HIT = 6;		//	当たる（飛ばす）フレーム
		public const int RELOAD_FRAMES = 30;

		public form.ActionForm War()
		{
			return main.AppData.GetInstance().frmAction_;
		}

		public data.ItemData GetEquip(int slot)
		{
			return GetCharacter().GetEquip(slot);
		}

		public data.SkillData GetSkill()
		{
			return GetCharacter().GetSkill();
		}

		public int GetSkillType()
		{
			data.SkillData skill = GetSkill();
			return skill == null ? -1 : skill.type_;
		}

		public int GetStatus(int s)
		{
			return GetCharacter().GetStatus(s);
		}

		// The height of the ground it stands on: the battle field's slopes.
		public int GetAltitudeHeight()
		{
			// Outside war mode, as in the title's parade, the ground is flat.
			return warMode_ ? War().GetGroundAltitude((int)x_) : 0;
		}

		public int GetRideAltitude()
		{
			return posture_ == 2 ? 12 : 0;
		}

		// A mount under its rider (it counts in no troop).
		public bool CheckRideOn()
		{
			return type_ == 2 && partner_ != null && GetCharacter().Check(8);
		}

		// What it shoots: its weapon's flight, else its soldier type's; -1 for none.
		public int GetFlightModel()
		{
			data.ItemData weapon = GetEquip(0);
			if (weapon != null && weapon.shot_ != -1) return weapon.shot_;
			// FLIGHT_OF_TYPE is indexed by soldier type 0..3.
			return form.ActionForm.FLIGHT_OF_TYPE[soldierType_];
		}

		public int GetReach()
		{
			return CheckShortRange() ? 20 : 240;
		}

		public int GetArmsType()
		{
			return GetFlightModel() == -1 ? 0 : 1;
		}

		// A blow, not a shot: foot soldiers and riders.
		public bool CheckShortRange()
		{
			return soldierType_ == 0 || soldierType_ == 3;
		}

		// An active skill: an attack skill makes the next attack the skill's.
		public void UseActiveSkill()
		{
			data.SkillData skill = GetSkill();
			skillUsing_ = skill != null && skill.type_ == 1;
		}

		// The offense against the target: the attack, less half its defense, at least 1.
		public int CalcTargetOffense(Fighter target, int offense)
		{
			// Offense 30 against defense 11 gives 30 - 5 = 25. Against defense 80 it gives 1.
			return System.Math.Max(1, offense - target.GetStatus(5) / 2);
		}

		public void Heal(int amount)
		{
			hp_ = main.AppData.ClampMax(hp_ + amount, GetStatus(0));
			if (War() != null) War().AddEffectHealPoint((int)x_, (int)h_ + 30, (int)z_, amount);
		}

		public void Damage(int damage, bool critical, bool effect, Fighter attacker, Flight flight)
		{
			Damage(damage, critical, effect, false, attacker, flight);
		}

		// Hit: it loses the damage, its troop with it; a knock-back pushes it away; at 0 it falls.
		public void Damage(int damage, bool critical, bool effect, bool knockBack, Fighter attacker, Flight flight)
		{
			// A fighter that has fallen takes no more hits.
			if (hp_ <= 0) return;
			// Capped at what is left, so OnDamage lowers the troop only by the hp really lost:
			// with 7 hp, a hit of 20 counts as 7.
			damage = System.Math.Min(damage, hp_);
			hp_ -= damage;
			if (War() != null) War().OnDamage(this, damage, critical);
			if (knockBack) x_ += dir_ == DIR_RIGHT ? -4 : 4;
			if (hp_ > 0) return;
			// A fallen fighter drops its commands and is thrown back, up and away from the way it
			// faces.
			ClearScript();
			vx_ = dir_ == DIR_RIGHT ? -3 : 3;
			vh_ = 8;
		}

		public void AddCommandRotate(int dir)
		{
			AddCommand(CMD_ROTATE, dir);
		}

		public void AddCommandDraw()
		{
			AddCommand(CMD_DRAW);
		}

		public void AddCommandPut()
		{
			AddCommand(CMD_PUT);
		}

		public void AddCommandAttack(int motion)
		{
			// Motion 13 shoots the fighter's flight. Any other motion is a blow (-1).
			AddCommandAttack(motion, actTarget_, motion == 13 ? GetFlightModel() : -1);
		}

		// cmd 7: [1] motion, [2] frame, [3] the target's id (-1 ahead), [4] the flight (-1 a blow).
		public void AddCommandAttack(int motion, int targetId, int flight)
		{
			AddCommand(CMD_ATTACK, motion, 0, targetId, flight);
		}

		public void AddCommandReload()
		{
			AddCommand(CMD_RELOAD, RELOAD_FRAMES);
		}

		public void AddCommandDamage(int frames)
		{
			AddCommand(CMD_DAMAGE, frames);
		}

		public void AddCommandGuard(int frames)
		{
			AddCommand(CMD_GUARD, frames);
		}

		public void AddCommandChant(int frames)
		{
			AddCommand(CMD_CHANT, frames);
		}

		public void AddCommandHeal(int amount)
		{
			AddCommand(CMD_HEAL, amount, 0);
		}

		// cmd 20: [1] x, [2] z, [3] speed×100, [4] accel, [5] target speed×100, [6] a, [9] 1 = an attacking charge.
		public void AddCommandCharge(int x, int z, int a, int b, int speed, bool attack)
		{
			AddCommand(CMD_CHARGE, x, z, 0, b, speed * 100, a, 0, 0, attack ? 1 : 0);
		}

		// The war commands; false while the command goes on.
		private bool UpdateCommand(int[] c)
		{
			switch (c[0]) {
			case CMD_ROTATE:
				dir_ = c[1] == DIR_LEFT ? DIR_LEFT : DIR_RIGHT;
				return true;
			case CMD_DRAW:
				flag_ |= 1;
				return true;
			case CMD_PUT:
				flag_ &= ~1;
				return true;
			case CMD_HEAL:
				Heal(c[1]);
				if (War() != null) War().AddEffectHeal(id_);
				return true;
			case CMD_RELOAD:
			case CMD_DAMAGE:
			case CMD_GUARD:
			case CMD_CHANT:
				// A count of N lasts N frames, and a count of 1 or less ends on its first frame.
				return --c[1] <= 0;
			case CMD_ATTACK:
				// The pre-increment makes the strike happen exactly once, on frame ATTACK_HIT.
				if (++c[2] == ATTACK_HIT) Strike(c);
				return c[2] >= ATTACK_FRAMES;
			case CMD_CHARGE:
				return Charge(c);
			}
			return true;
		}

		// The moment of an attack: the flight leaves, or the blow lands on the target (or the one ahead).
		private void Strike(int[] c)
		{
			form.ActionForm war = War();
			if (war == null) return;
			Fighter target = c[3] == -1 ? null : war.GetFighter(c[3]);
			// When Random(10) gives 0 the hit is critical and the offense doubles.
			bool critical = main.AppData.Random(10) == 0;
			int offense = GetStatus(4) * (critical ? 2 : 1);
			if (c[4] != -1) {
				Flight f = war.ShotFlight(this, c[4], x_ + (dir_ == DIR_RIGHT ? 10 : -10), z_, h_ + 20, dir_, target, offense, critical);
				// An aimed shot arcs. vh is set so the flight is back at its launch height on
				// reaching the target. With distance 240 and speed 8 it flies for 30 frames, so vh
				// = 0.25 * 30 / 2 = 3.75.
				f.gravity_ = target == null ? 0 : 0.25f;
				if (target != null) f.vh_ = f.gravity_ * f.targetDistance_ / f.speed_ / 2;
				return;
			}
			// With no target, the blow goes to the nearest fighter of the other side (1 - type_)
			// ahead in its own row.
			if (target == null) target = war.GetFrontFighter(this, GetReach() + 10, gridYi_, gridYi_, 1 - type_);
			// The target may have fallen or moved out of reach since the command was queued.
			if (target == null || target.hp_ <= 0 || System.Math.Abs(target.x_ - x_) > GetReach() + 10) return;
			target.Damage(CalcTargetOffense(target, offense), critical, true, this, null);
		}

		// A charge: on toward x at its speed, which eases to the target speed; done there.
		private bool Charge(int[] c)
		{
			// The speed moves toward the target speed by accel×100 a frame. From 0, with accel 2
			// and target 400, it goes 200, then 400.
			if (c[3] < c[5]) c[3] = System.Math.Min(c[5], c[3] + c[4] * 100);
			if (c[3] > c[5]) c[3] = System.Math.Max(c[5], c[3] - c[4] * 100);
			float speed = c[3] / 100f;
			float dx = c[1] - x_;
			if (dx != 0) dir_ = dx > 0 ? DIR_RIGHT : DIR_LEFT;
			// Capped at the distance left, so the fighter never overshoots x.
			vx_ = System.Math.Sign(dx) * System.Math.Min(System.Math.Abs(dx), speed);
			x_ += vx_;
			// z closes by at most 1 a frame.
			z_ += System.Math.Sign(c[2] - z_) * System.Math.Min(System.Math.Abs(c[2] - z_), 1f);
			// The mount moves with its rider.
			if (partner_ != null && partner_.type_ == 2) {
				partner_.x_ = x_;
				partner_.z_ = z_;
				partner_.dir_ = dir_;
			}
			// A charge whose speed and target speed are both 0 would never move, so it ends here.
			return System.Math.Abs(c[1] - x_) < 1 || (c[3] == 0 && c[5] == 0);
		}
	}
}
