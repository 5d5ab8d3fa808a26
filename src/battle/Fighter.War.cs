namespace battle
{
	// A fighter's combat: status from its character and equipment, skills, the war commands and damage.
	public partial class Fighter
	{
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

		public int GetAltitudeHeight()
		{
			return 0;	// TODO(#7): the height of the ground under it
		}

		public int GetRideAltitude()
		{
			return posture_ == 2 ? 12 : 0;
		}

		public bool CheckRideOn()
		{
			return posture_ == 2 && partner_ != null;
		}

		public int GetReach()
		{
			return CheckShortRange() ? 20 : 200;	// TODO(#7): the reach of its arms
		}

		public int GetArmsType()
		{
			return soldierType_;	// TODO(#7): the kind of its arms
		}

		public bool CheckShortRange()
		{
			return soldierType_ >= 2;
		}

		public void UseActiveSkill()
		{
			// TODO(#7): the skill's effect
		}

		public int CalcTargetOffense(Fighter target, int offense)
		{
			return offense;	// TODO(#7): the offense against the target's defense
		}

		public void Heal(int amount)
		{
			hp_ = main.AppData.ClampMax(hp_ + amount, GetStatus(0));
		}

		public void Damage(int damage, bool critical, bool effect, Fighter attacker, Flight flight)
		{
			Damage(damage, critical, effect, false, attacker, flight);
		}

		public void Damage(int damage, bool critical, bool effect, bool knockBack, Fighter attacker, Flight flight)
		{
			hp_ -= damage;	// TODO(#7): the damage the troops take
		}

		public void AddCommandRotate(int dir)
		{
			AddCommand(CMD_ROTATE, dir);
		}

		public void AddCommandDrow()
		{
			AddCommand(CMD_DROW);
		}

		public void AddCommandPut()
		{
			AddCommand(CMD_PUT);
		}

		public void AddCommandAttack(int motion)
		{
			AddCommand(CMD_ATTACK, motion, 0);
		}

		public void AddCommandReload()
		{
			AddCommand(CMD_RELOAD, 0);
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
			case CMD_DROW:
				flag_ |= 1;
				return true;
			case CMD_PUT:
				flag_ &= ~1;
				return true;
			case CMD_HEAL:
				Heal(c[1]);
				return true;
			}
			return true;	// TODO(#7): attack, reload, damage, guard, chant and charge
		}
	}
}
