using System.Collections.Generic;

namespace Tools
{
	/// <summary>
	/// Various attribute types
	/// </summary>
	public enum AttributeType
	{
		/// <summary>
		/// Power-ups select the attribute to change by these values.
		/// </summary>
		HitForceY, HitForceXZ, HitForceDivider, MoveForce, RotationForce, Mass, Drag
	}

	/// <summary>
	/// Any attribute bound to the player or to the game
	/// </summary>
	public class Attribute
	{
		/// <summary>
		/// Default attribute value
		/// </summary>
		protected float baseValue;

		/// <summary>
		/// Modified attribute value after applying modifiers
		/// </summary>
		protected float modifiedValue;

		/// <summary>
		/// Collection of applied modifiers
		/// </summary>
		protected List<Modifier> modifiers = new List<Modifier>();



		/// <summary>
		/// Initializes a new instance of the <see cref="Tools.Attribute"/> class.
		/// Sets the atribute type and base value
		/// </summary>
		/// <param name="type">Attribute type.</param>
		/// <param name="baseValue">Base value.</param>
		public Attribute(AttributeType type, float baseValue)
		{
			this.Type = type;
			this.baseValue = baseValue;
			this.modifiedValue = baseValue;
		}



		/// <summary>
		/// Gets the modified attribute value
		/// </summary>
		/// <value>The modified attribute value</value>
		public float Value
		{
			get
			{
				return modifiedValue;
			}
			// Writes are ignored; the value only changes through modifiers.
			private set
			{

			}
		}

		/// <summary>
		/// Gets the attribute type
		/// </summary>
		/// <value>The attribute type.</value>
		public AttributeType Type
		{ get; set; }



		/// <summary>
		/// Clears all modifiers
		/// </summary>
		public virtual void ClearAllModifiers()
		{
			modifiers.Clear();
			UpdateValues();
		}

		/// <summary>
		/// Adds a new modifier
		/// </summary>
		/// <param name="newModifier">New modifier.</param>
		public virtual void AddModifier(Modifier newModifier)
		{
			modifiers.Add(newModifier);
			UpdateValues();
		}
		
		/// <summary>
		/// Removes the modifier
		/// </summary>
		/// <param name="removedModifier">Modifier to remove.</param>
		public virtual void RemoveModifier(Modifier removedModifier)
		{
			// Removal is by reference, so the same Modifier instance that was added must be
			// passed.
			modifiers.Remove(removedModifier);
			UpdateValues();
		}

		/// <summary>
		/// Updates the attribute modified value
		/// </summary>
		private void UpdateValues()
		{
			// Recomputed from the base each time, so modifiers never compound across updates.
			modifiedValue = baseValue;

			List<Modifier> modifiersToMultiply = new List<Modifier>();

			// All flat modifiers are added first, then multipliers applied, whatever order they
			// were added in. Base 10 with +2 flat and x2 gives 24, not 22.
			foreach (Modifier modifier in modifiers)
			{
				if (modifier.IsFlat)
				{
					modifiedValue += modifier.Value;
				}
				else
				{
					modifiersToMultiply.Add(modifier);
				}
			}

			foreach (Modifier modifierToMultiply in modifiersToMultiply)
			{
				// Multipliers compound with each other: two x2 modifiers give x4.
				modifiedValue *= modifierToMultiply.Value;
			}
		}
	}
	
	/// <summary>
	/// A temorary value, changing base attribute value
	/// </summary>
	public class Modifier
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Tools.Modifier"/> class.
		/// Sets modifier properties
		/// </summary>
		/// <param name="affects">Affects which attribute.</param>
		/// <param name="value">Modifier value.</param>
		/// <param name="isFlat">Whether its flat or needs to be multiplied.</param>
		public Modifier(AttributeType affects, float value, bool isFlat)
		{
			Affects = affects;
			
			Value = value;
			IsFlat = isFlat;
		}

		/// <summary>
		/// Gets the modifier value.
		/// </summary>
		/// <value>The modifier value.</value>
		public float Value
		{ get; private set; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="Tools.Modifier"/> attribute is flat.
		/// </summary>
		/// <value><c>true</c> if attribute is flat; otherwise, <c>false</c>.</value>
		public bool IsFlat
		{ get; private set; }

		/// <summary>
		/// Gets or sets the target attribute.
		/// </summary>
		/// <value>The target attribute.</value>
		public AttributeType Affects
		{ get; set; }
	}
}
