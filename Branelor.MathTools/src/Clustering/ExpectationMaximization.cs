/*
 * Fits the coefficients and component distributions of a one-dimensional mixture by
 * expectation-maximization. Compute alternates an expectation step, which fills Responsibilities
 * with each component's normalized share of every observation, and a maximization step, which
 * re-estimates coefficients and refits each component through DistributionFit. The loop ends when
 * CheckConvergence reports a small relative change in LogLikelihood, the iteration limit or a
 * non-finite likelihood. Results are written back into the coefficient vector and component list
 * given to the constructor. MixtureComponent and Mixture pair a distribution with its coefficient.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra.Double;

namespace Branelor.MathTools.Clustering
{

    /// <summary>
    /// Determine mixture model via expectation-maximization.
    /// </summary>
    internal class ExpectationMaximization
    {
        public Vector<double> Coefficients { get; }
        public List<IContinuousDistribution> Components { get; }
        public int MaxIterations { get; set; }

        public int Iterations { get; private set; }
        public bool HasConverged { get; private set; }

        public double Tolerance { get; set; }
        public Matrix<double> Responsibilities { get; private set; }

        /// <summary>
        /// Log likelihood of the previous iteration, compared with the new one by CheckConvergence.
        /// </summary>
        private double lastLogLikelihood;
        
        public ExpectationMaximization(Vector<double> coefficients, List<IContinuousDistribution> components)
        {
            this.Coefficients = coefficients;
            this.Components = components;
            this.MaxIterations = 10000;
            this.Tolerance = 1.0e-3;
        }

        public void Compute(Vector<double> observations)
        {
            int numObs = observations.Count;

            // allocate memory
            this.Responsibilities =
              DenseMatrix.Create(this.Components.Count, numObs, 0.0);

            // copy the initialization values of the fields
            Vector<double> pi = DenseVector.OfVector(this.Coefficients);
            // Working copies, so Coefficients and Components keep the starting values until the
            // loop finishes.
            var pdf = this.Components.ToList();

            // calculate the initial log likelihood
            this.lastLogLikelihood = ExpectationMaximization.LogLikelihood(pi, pdf, observations);
            this.Iterations = 0;
            bool breakLoop = false;
            do
            {
                // expectation step

                for (int k = 0; k < this.Components.Count; k++)
                {
                    // calculate responsibilities: γ' = Pi * p(x)
                    int klocal = k;
                    Vector<double> pilocal = pi;


                    // Unnormalized responsibility of component k for each observation: coefficient
                    // times density.
                    Vector<double> gamma_k = observations.Map(x => pilocal[klocal] *
                                                                    pdf[klocal].Density(x));
                    Responsibilities.SetRow(k, gamma_k);
                }

                var norms = Responsibilities.ColumnSums();

                Vector<double> multVec = DenseVector.Create(numObs, 0d);
                // Each column is scaled by the reciprocal of its sum so one observation's
                // responsibilities sum to one; an observation given zero density by every
                // component keeps an all-zero column instead of dividing by zero.
                multVec.MapIndexedInplace((i, x) => (norms[i] != 0.0 ? 1.0 / norms[i] : 0.0));
                Responsibilities.MapIndexedInplace((i, j, x) => x * multVec[j]);

                // maximization step

                pi = Responsibilities.RowSums();
                // Row sums are the effective number of observations per component; non-finite sums
                // become zero so that component is skipped below.
                pi.Map(x => double.IsInfinity(x) || double.IsNaN(x) ? 0.0 : x, pi);


                for (int k = 0; k < this.Components.Count; k++)
                {
                    // A component with zero total responsibility keeps its previous distribution,
                    // since its row could not be divided into usable weights.
                    if (pi[k] == 0)
                        continue;

                    // Dividing by the row sum makes component k's weights sum to one before
                    // refitting.
                    Responsibilities.SetRow(k, Responsibilities.Row(k).Divide(pi[k]));
                    pdf[k] = DistributionFit.Fit(pdf[k], observations,
                                                 Responsibilities.Row(k));
                }

                // Normalize mixture coefficients
                var mixtureNorm = pi.Sum();
                // Example: effective counts {30, 70} become coefficients {0.3, 0.7}.
                pi.Divide(mixtureNorm, pi);

                var logLikelihood = ExpectationMaximization.LogLikelihood(pi, pdf, observations);
                breakLoop = CheckConvergence(logLikelihood, this.Iterations);
                // save log likelihood
                this.lastLogLikelihood = logLikelihood;
                this.Iterations++;
            } while (!breakLoop);

            // Reaching the iteration limit or ending on a NaN or infinite likelihood counts as not
            // converged.
            this.HasConverged = this.Iterations < this.MaxIterations &&
                                !double.IsNaN(this.lastLogLikelihood) &&
                                !double.IsInfinity(this.lastLogLikelihood);

            // write back the results to fields

            this.Coefficients.SetValues(pi.ToArray());
            // Replaces entries of the list supplied to the constructor in place.
            for (int i = 0; i < pdf.Count; i++)
            {
                this.Components[i] = pdf[i];
            }
        }

        private bool CheckConvergence(double logLikelihood, int iterations)
        {
            if (this.Tolerance > 0.0)
            {
                // Relative test: last −1000 and new −999.5 differ by 0.5, within 1e-3 · 1000 = 1,
                // so the loop stops.
                if (Math.Abs(lastLogLikelihood - logLikelihood) <=
                        this.Tolerance * Math.Abs(lastLogLikelihood))
                    return true;

                // With a positive tolerance, a non-positive MaxIterations disables the iteration
                // limit.
                if (this.MaxIterations > 0 && iterations >= this.MaxIterations)
                    return true;
            }
            else if (iterations >= this.MaxIterations)
                return true;

            if (double.IsNaN(logLikelihood) || double.IsInfinity(logLikelihood))
                return true;

            return false;

        }
        public static double LogLikelihood(
          Vector<double> pi,
          List<IContinuousDistribution> pdf,
          Vector<double> observations)
        {
            double logLikelihood = 0;
            object syncObj = new object();
            // Each worker accumulates a thread-local partial sum and partials are added under the
            // lock, so the summation order, and the last bits of the result, can vary between
            // runs.
            Parallel.For(0, observations.Count, () => 0.0,
              (i, status, partial) =>
              {
                  double observation = observations[i];
                  double rho_n = 0.0;
                  for (int k = 0; k < pi.Count; k++)
                      rho_n += pi[k] * pdf[k].Density(observation);


                  // Observations with zero mixture density are left out rather than adding log(0).
                  if (rho_n > 0)
                      return partial + Math.Log(rho_n);

                  return partial;
              },
              (partial) =>
              {
                  lock (syncObj)
                      logLikelihood += partial;
              }
            );
            return logLikelihood;
        }
    }


    internal class MixtureComponent
    {
        public IContinuousDistribution Distribution { get; set; }
        public double Coefficient { get; set; }

        public MixtureComponent()
        {

        }
        public MixtureComponent(IContinuousDistribution distribution, double coefficient = 1.0)
        {
            this.Distribution = distribution;
            this.Coefficient = coefficient;
        }
    }

    internal class Mixture
    {
        public List<MixtureComponent> Components { get; set; }

        /// <summary>
        /// Each access builds a new list from the current components.
        /// </summary>
        public List<IContinuousDistribution> Distributions => (Components.Select(x => x.Distribution)).ToList();

        public List<double> Coefficients => (Components.Select(x => x.Coefficient)).ToList();

        public Mixture()
        {
            Components = new List<MixtureComponent>();
        }

        public Mixture(IEnumerable<MixtureComponent> components)
        {
            Components = new List<MixtureComponent>(components);
        }



    }
}
