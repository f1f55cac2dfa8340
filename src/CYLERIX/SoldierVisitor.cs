/*
 * Builds a visitor from one fallback function plus optional overrides, one per soldier kind. Each
 * kind's Visit method calls that kind's override when one is set, and otherwise calls the fallback
 * with the same soldier. The setters change this same instance and return it, so they can be
 * chained. Calling a setter again for a kind replaces that kind's earlier override. A visitor can
 * be set up once and then passed to Visit for any number of soldiers.
 */
using System;

namespace CYLERIX
{
	/// <summary>
	/// A visitor built fluently: Default gives the answer for every kind, then one call per kind
	/// replaces it for that kind with a value or a function of the soldier.
	/// </summary>
	public class SoldierVisitor<T> : ISoldierVisitor<T>
	{
		/// <summary>
		/// Set only by the constructor; every Visit method falls back to it when the field for that
		/// kind is still null.
		/// </summary>
		private Func<Soldier, T> defaultFunc;
		/// <summary>
		/// Each kind field stays null until its setter is called, and that kind then uses the
		/// default.
		/// </summary>
		private Func<Bomb, T> bomb;
		private Func<BombDefuser, T> bombDefuser;
		private Func<Orb, T> orb;
		private Func<Hawk, T> hawk;
		private Func<Tiger, T> tiger;
		private Func<Wizard, T> wizard;
		private Func<GenericSoldier, T> genericSoldier;
		private Func<UnknownSoldier, T> unknownSoldier;

		/// <summary>
		/// Private, so a visitor can only be started through one of the two Default factories.
		/// </summary>
		private SoldierVisitor(Func<Soldier, T> defaultFunc)
		{
			this.defaultFunc = defaultFunc;
		}

		public static SoldierVisitor<T> Default(T value)
		{
			// The value is captured once, so every soldier without its own override gets that same
			// value.
			return new SoldierVisitor<T>(s => value);
		}

		public static SoldierVisitor<T> Default(Func<Soldier, T> func)
		{
			return new SoldierVisitor<T>(func);
		}

		public SoldierVisitor<T> Bomb(T value)
		{
			bomb = s => value;
			return this;
		}

		public SoldierVisitor<T> Bomb(Func<Bomb, T> func)
		{
			bomb = func;
			return this;
		}

		public SoldierVisitor<T> BombDefuser(T value)
		{
			bombDefuser = s => value;
			return this;
		}

		public SoldierVisitor<T> BombDefuser(Func<BombDefuser, T> func)
		{
			bombDefuser = func;
			return this;
		}

		public SoldierVisitor<T> Orb(T value)
		{
			orb = s => value;
			return this;
		}

		public SoldierVisitor<T> Orb(Func<Orb, T> func)
		{
			orb = func;
			return this;
		}

		public SoldierVisitor<T> Hawk(T value)
		{
			hawk = s => value;
			return this;
		}

		public SoldierVisitor<T> Hawk(Func<Hawk, T> func)
		{
			hawk = func;
			return this;
		}

		public SoldierVisitor<T> Tiger(T value)
		{
			tiger = s => value;
			return this;
		}

		public SoldierVisitor<T> Tiger(Func<Tiger, T> func)
		{
			tiger = func;
			return this;
		}

		public SoldierVisitor<T> Wizard(T value)
		{
			wizard = s => value;
			return this;
		}

		public SoldierVisitor<T> Wizard(Func<Wizard, T> func)
		{
			wizard = func;
			return this;
		}

		public SoldierVisitor<T> GenericSoldier(T value)
		{
			genericSoldier = s => value;
			return this;
		}

		public SoldierVisitor<T> GenericSoldier(Func<GenericSoldier, T> func)
		{
			genericSoldier = func;
			return this;
		}

		public SoldierVisitor<T> UnknownSoldier(T value)
		{
			unknownSoldier = s => value;
			return this;
		}

		public SoldierVisitor<T> UnknownSoldier(Func<UnknownSoldier, T> func)
		{
			unknownSoldier = func;
			return this;
		}

		public T Visit(Soldier s)
		{
			// Dispatch goes through the soldier's own Accept, which receives this visitor. For
			// example, a Tiger ends in VisitTiger, which calls tiger if set and otherwise
			// defaultFunc.
			return s.Accept(this);
		}

		public T VisitBomb(Bomb s)
		{
			return bomb != null ? bomb(s) : defaultFunc(s);
		}

		public T VisitBombDefuser(BombDefuser s)
		{
			return bombDefuser != null ? bombDefuser(s) : defaultFunc(s);
		}

		public T VisitHawk(Hawk s)
		{
			return hawk != null ? hawk(s) : defaultFunc(s);
		}

		public T VisitOrb(Orb s)
		{
			return orb != null ? orb(s) : defaultFunc(s);
		}

		public T VisitTiger(Tiger s)
		{
			return tiger != null ? tiger(s) : defaultFunc(s);
		}

		public T VisitWizard(Wizard s)
		{
			return wizard != null ? wizard(s) : defaultFunc(s);
		}

		public T VisitGenericSoldier(GenericSoldier s)
		{
			return genericSoldier != null ? genericSoldier(s) : defaultFunc(s);
		}

		/// <summary>
		/// Named VisitUnknown, though it reads the field that the UnknownSoldier setters fill.
		/// </summary>
		public T VisitUnknown(UnknownSoldier s)
		{
			return unknownSoldier != null ? unknownSoldier(s) : defaultFunc(s);
		}
	}
}
